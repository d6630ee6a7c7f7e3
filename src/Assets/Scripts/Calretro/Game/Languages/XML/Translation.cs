using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Languages.XML
{
    public class Translation
    {
        [XmlAttribute("lang")]
        public SystemLanguage? lang;

        [XmlAttribute("val")]
        public string value;
    }
}
