/*
 * Loads the mode options document at Start and exposes, for the configured match type, the kill
 * target and whether knife and grenade are allowed.
 */
using UnityEngine;
using System.Xml.Serialization;
using Calretro.Game.Singleton;
using Calretro.Game.Gui.Multiplayer.ModeOptions;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;


namespace Calretro.Game.Units.Player
{
	public class UnlockKnifeAndGrenade : SingleTemp<UnlockKnifeAndGrenade> 
	{
		public MatchTypes type;
		Modesdoc doc;
		Mode mode;

		/// <summary>
		/// mode is set only in Start, so these getters need Start to have run first.
		/// </summary>
		public int killToWin
		{
			get{ return mode.bestOff;}
		}

		public bool isKnife
		{
			get{ return mode.knife; }
		}

		public bool isGrenade
		{
			get{ return mode.grenade; }
		}

		public void Start()
		{
			doc = Modesdoc.Load ();
			mode = doc.GetMode (type);
		}
	}
}
