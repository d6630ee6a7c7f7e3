/*
 * Jump tuning for one hold, with each value read from an attribute of the jump element in the
 * player XML.
 */
using System.Xml.Serialization;

namespace  Calretro.Game.Units.Player.Property
{
	public class PropertyJump
	{
		[XmlAttribute("force")]
		public float force;
		[XmlAttribute("maxTime")]
		public float maxTime;
		[XmlAttribute("edgeGrip")]
		public float edgeGrip;
		[XmlAttribute("jetJump")]
		public float jetJump;
		[XmlAttribute("jetThrow")]
		public float jetThrow;
	}
}
