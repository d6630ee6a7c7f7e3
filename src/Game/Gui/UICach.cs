/*
 * Wraps the Text under the "_count" child of "UI_Cash" so the cash counter can be read and set as
 * a string. Build returns null if the object, the child or the Text component is missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui
{
	public class UICach
	{
		private static readonly string NAME = "UI_Cash";
		private static readonly string COUNT = "_count";

		private Text txt;

		public string Text
		{
			get{
				return txt.text;
			}
			set{
				txt.text = value;
			}
		}

		public static UICach Build(Transform root)
		{
			Transform tCash = root.Find(NAME);
			if(!tCash){return null;}

			Transform tCount = tCash.Find(COUNT);
			if(!tCount){return null;}

			Text t = tCount.GetComponent<Text>();
			if(t==null){return null;}

			return new UICach(){txt = t};
		}
	}
}
