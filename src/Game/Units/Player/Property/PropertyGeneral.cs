/*
 * Movement values for one hold, matched by its hold attribute, with jump tuning in a nested
 * element.
 */
using System.Xml.Serialization;

namespace  Calretro.Game.Units.Player.Property
{
	public class PropertyGeneral
	{
		[XmlAttribute("hold")]
		public string hold;
		[XmlElement("speedMove")]
		public float speedMove;
		[XmlElement("timeStayOnGrip")]
		public float timeStayOnGrip;
		[XmlElement("jump")]
		public PropertyJump jump;
	}
}
