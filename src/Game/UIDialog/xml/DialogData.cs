/*
 * Describes the XML layout of the dialog resource: a texts root holding dialog elements, each with
 * an id attribute and lang children that carry a language attribute and the text as the element
 * body. DialogText is the inspector-side entry that names a text id, the portrait sprites and the
 * reading time.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.UIDialog.xml
{
	[XmlRoot("texts")]
	public class Texts
	{
		[XmlElement("dialog")]
		public List<Dialog> dialogs;
	}
}

namespace Calretro.Game.UIDialog.xml
{
	public class Dialog
	{
		/// <summary>
		/// The nullable id is exposed to XmlSerializer through a non-nullable property, and
		/// idXmlSpecified leaves the attribute out when id is null; when reading, a missing
		/// attribute leaves id null.
		/// </summary>
		[XmlAttribute("id")]
		public DialogIDs idXml { get { return id.Value; } set { id = value; } }
		public bool idXmlSpecified { get { return id != null; } set { } }
		[XmlIgnore]
		public DialogIDs? id;
		[XmlElement("lang")]
		public List<Lang> langs;
	}
}

namespace Calretro.Game.UIDialog.xml
{
	public class Lang
	{
		[XmlAttribute("language")]
		public SystemLanguage langXml { get { return lang.Value; } set { lang = value; } }
		public bool langXmlSpecified { get { return lang != null; } set { } }
		[XmlIgnore]
		public SystemLanguage? lang;
		[XmlText]
		public string txt;
	}
}

namespace Calretro.Game.UIDialog
{
	[Serializable]
	public class DialogText
	{
		[Tooltip("domyślny obrazek")]
		public Sprite img;

		[Tooltip("obrazki w animacji")]
		public Sprite[] imgs;

		[Tooltip("liczba pominiec zmiany tekstu przy zmianie obrazka")]
		public int imgsSkipCount = 5;

		public DialogIDs txtID;

		public float waitTime = 2f;

		private int currentImgCount;

		private int currentSkipCount;

		/// <summary>
		/// Each read returns the current sprite and counts down, then moves to the next sprite with
		/// wraparound. With imgsSkipCount 5, the first read shows imgs[0] once, and each later
		/// sprite is returned for five reads. An empty or null imgs falls back to img.
		/// </summary>
		public Sprite currentImg
		{
			get
			{
				if (this.imgs != null && this.imgs.Length > 0)
				{
					Sprite result = this.imgs[this.currentImgCount];
					if (--this.currentSkipCount <= 0)
					{
						this.currentSkipCount = this.imgsSkipCount;
						this.currentImgCount = (this.currentImgCount + 1) % this.imgs.Length;
					}
					return result;
				}
				return this.img;
			}
		}
	}
}
