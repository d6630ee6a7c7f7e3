/*
 * Maps one keyword element: its id attribute and its repeated translation child elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calretro.Game.Languages.XML
{
    public class Keyword
    {
        [XmlAttribute("id")]
        public string id;

        [XmlElement("translation")]
        public List<Translation> translations;
    }
}
