/*
 * Describes the XML form of collected schema entries: each unit stores its blueprint type and
 * level name as attributes, and the list of units is written as repeated "unit" elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Shema.Xml
{
    [Serializable]
    public class ShemaUnit
    {
        public enum FinalType {
            [XmlEnum("gun")]
            gun,
            [XmlEnum("furnshing")]
            furnshing }

        [XmlAttribute("type")]
        public Map.Xml.Blueprint.Type type;
        [XmlAttribute("levelName")]
        public string levelName;
        /// <summary>
        /// count and finalUnit are not written to XML, so after a reload they hold their defaults
        /// (0 and gun).
        /// </summary>
        [XmlIgnore]
        public int count;
        [XmlIgnore]
        public FinalType finalUnit;

        public ShemaUnit()
        {
        }
    }

    public class Shema
    {

        [XmlElement("unit")]
        public List<ShemaUnit> units;
    }
}
