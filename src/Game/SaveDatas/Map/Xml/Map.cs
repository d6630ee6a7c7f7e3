/*
 * Root of the map save: the finished levels, plus the name of every blueprint collected in any
 * level.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Map.Xml
{
    [XmlRoot("map")]
    public class Map
    {
        [XmlElement("level")]
        public List<Level> levels = new List<Level>();
        [XmlElement("blueprint")]
        public List<string> blueprints = new List<string>();
    }
}
