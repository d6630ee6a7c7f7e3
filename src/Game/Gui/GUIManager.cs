/*
 * HUD front end, reached through its static instance, that looks up the cash, fuel, shoes and
 * grenade widgets under its own transform and then forwards per-player counts and flags to them.
 * Each setter checks its widget for null, so a HUD without a widget simply drops those updates.
 * The virtual player-event hooks do nothing here, and the fade-start Animator is found on first
 * use and cached.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Fx;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using Calretro.Game.Gui.GameGUI.Fuel;
using Calretro.Game.Gui.GameGUI.Grenades;

namespace Calretro.Game.Gui
{
	public class GUIManager : SingleTemp<GUIManager>
	{



		//=================================================== Fields ==================================================//
		
		protected UICach uiCach;
		UIFuel uiFuel;
		UIShoes uiShoes;
		UIGrenade uiGrenade;
		Animator _fadeStart;
		
		//=================================================== Virtual ==================================================//

		public virtual bool isSomeoneDies{get { return false; }}

		public override void Awake()
		{
			base.Awake();
			// Widgets are built only when base.Awake left this object as the instance, so a
			// duplicate never searches the hierarchy. UICach.Build and UIShoes.Build return null
			// when their child objects are absent, which the null checks in the setters rely on.
			if (instance == this)
			{
                uiCach = UICach.Build(transform);
                uiFuel = UIFuel.Build(transform, null);
                uiShoes = UIShoes.Build(transform);
                uiGrenade = UIGrenade.Build(transform, null);
			}
		}

		public virtual Animator FadeStart(string name = "FADE_start")
		{
			// The name is used only while nothing is cached, so after FadeStart() finds
			// "FADE_start", a later FadeStart("Other") still returns that same Animator. A failed
			// lookup leaves the cache null, so the next call searches again.
			if(_fadeStart==null){
				Transform t = transform.Find(name);
				if(t!=null){

					_fadeStart = t.GetComponent<Animator>();
				}
			}
			return _fadeStart;

		}
		
		public virtual void GuySayHello(Guy guy){}
		
		public virtual void GuyDie(Guy guy){}
		
		public virtual void GuyFindToResurrect(Vector3 other){}
		
		public virtual void SetClonerActive(Guy guy, bool val){}
		
		/// <summary>
		/// The counter shows the plain decimal of val, and the one shared widget is updated
		/// whichever guy is passed.
		/// </summary>
		public virtual void SetCachCount(Guy guy, int val)
		{
            if (uiCach != null)
            {
                uiCach.Text = val.ToString();
            }
		}

        public virtual void SetFuelCount(Guy guy, int val)
        {
            if (uiFuel != null)
            {
                uiFuel.SetFuelCount(val);
            }
        }
		/// <summary>
		/// Sets the shoes show.
		/// </summary>
		/// <param name="guy">Guy.</param>
		/// <param name="show">If set to <c>true</c> show.</param>
        public virtual void SetShoesShow(Guy guy, bool show)
        {
            if (uiShoes != null)
            {
                uiShoes.show = show;
            }
		}

		/// <summary>
		/// Sets the shoes jumps count.
		/// </summary>
		/// <param name="guy">Guy.</param>
		/// <param name="val">Value.</param>
		public virtual void SetShoesJumpCount(Guy guy, int val)
		{
			if (uiShoes != null)
			{
				uiShoes.jumpCount = val;
			}
		}

        /// <summary>
        /// Sets the shoes.
        /// </summary>
        /// <param name="guy">Guy.</param>
        /// <param name="show">If set to <c>true</c> show.</param>
        /// <param name="jumpCount">Jump count.</param>
        public virtual void SetShoes(Guy guy, bool show, int jumpCount)
        {
            SetShoesShow(guy, show);
            SetShoesJumpCount(guy, jumpCount);
        }

        public virtual void SetGrenadeCount(Guy guy, int val)
        {
            if (uiGrenade != null)
            {
                uiGrenade.SetCount(val);
            }
        }
		

	}
}
