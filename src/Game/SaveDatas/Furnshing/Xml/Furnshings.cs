/*
 * XML shapes for furnishing entries: each unit element carries its name as an attribute.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Furnshing.Xml
{
    [Serializable]
    public class FurnUnit
    {
        [XmlAttribute("name")]
        public string name;
    }

    public class Furnshings
    {
        [XmlElement("unit")]
        public List<FurnUnit> units;
    }
}
