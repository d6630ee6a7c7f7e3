/*
 * A finished level keyed by name; blueprint and weapon stay null until FinishLevel records one.
 */
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Map.Xml
{
    /// <summary>
    /// Ukonczony level
    /// </summary>
    public class Level
    {
        [XmlAttribute("name")]
        public string name;
        [XmlElement("blueprint")]
        public Blueprint blueprint;
        [XmlElement("weapon")]
        public Weapon weapon;
    }
}
