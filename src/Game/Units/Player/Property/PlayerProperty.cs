/*
 * Holds the player's property sets, one per hold, read from XML, and tracks which one is current.
 * Each successful selection raises an event with the new set and the old one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Units.Player.Property
{
	[XmlRoot("player")]
	public class PlayerProperty
	{
		public static readonly string HOLD_NAME_NOTHING = "nothing";
		public static readonly string HOLD_NAME_GUN = "gun";
		public static readonly string HOLD_NAME_GUN_SECOND = "gun second";
		public static readonly string HOLD_NAME_SUPER_GUN = "super gun";

		[XmlElement("properties")]
		public List<PropertyGeneral> properties = new List<PropertyGeneral>();

		PropertyGeneral currentProp; 
		private bool isNothing = false;

		public event Func<PropertyGeneral, PropertyGeneral, PlayerProperty, bool> ChangeProperty; 

		public string SelectProperty 
		{
			set
			{
				// The first entry whose hold matches wins. An unknown name logs an error and
				// leaves both the current set and IsNothing unchanged.
				PropertyGeneral p = properties.Find((h) => h.hold == value);				
				if(p == null)
				{
					Debug.LogError(string.Format("{0}.SelectProperty - can't find property hold[ {1} ]", typeof(PlayerProperty).FullName, value)); 
					return;
				}
				PropertyGeneral old = currentProp;
				currentProp = p;
				isNothing = value == HOLD_NAME_NOTHING;

				// old is null on the first selection, and the bool the handlers return is ignored.
				if(ChangeProperty != null)
					ChangeProperty(currentProp, old, this); 
			}
		}

		public PropertyGeneral CurrentProperty 
		{
			get{ return currentProp; }
		}	

		public bool IsNothing
		{
			get{ return isNothing; }
		}
	}
}
