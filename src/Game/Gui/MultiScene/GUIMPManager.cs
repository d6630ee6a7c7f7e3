/*
 * Gathers the multiplayer scene's per-player HUD panels and the winner panel from its child
 * objects on Awake. It gives the winner panel those player panels when asked to show it, and
 * FadeStart looks up and caches the start animator.
 */
using System.Collections.Generic;
using Calretro.Game.Gui.MultiScene.Winner;
using Calretro.Game.Singleton;
using UnityEngine;

namespace Calretro.Game.Gui.MultiScene
{
	public class GUIMPManager : SingleTemp<GUIMPManager>
	{
		GUIMPlayer[] mPlayers;
		GUIMPWinner winner;
		Animator _fadeStart;

		public GUIMPlayer this[int i] {
			get { return mPlayers[i]; }
		}

		public void OnShowWinner()
		{
			winner.OnShow(mPlayers);
		}

		public override void Awake ()
		{
			base.Awake ();
			// Collection runs only when this object is the singleton instance after base.Awake;
			// player panels are the children whose names start with UIMP_P, kept in child order.
			if(instance == this) {
				var players = new List<GUIMPlayer>();
				foreach(Transform p in transform) {
					if(p.name.StartsWith("UIMP_P"))
						players.Add(p.GetComponent<GUIMPlayer>());
				}
				mPlayers = players.ToArray();

				winner = transform.Find("UIMP_DM_End").GetComponent<GUIMPWinner>();
			}
		}

		public virtual Animator FadeStart(string name = "UIMP_DM_Start")
		{
			// The name is used only until an Animator is found; after that the cached one is
			// returned whatever name is passed. A missing child gives null, and the lookup runs
			// again on the next call.
			if(_fadeStart == null) {
				var t = transform.Find(name);
				if(t != null)
					_fadeStart = t.GetComponent<Animator>();
			}
			return _fadeStart;
		}
	}
}
