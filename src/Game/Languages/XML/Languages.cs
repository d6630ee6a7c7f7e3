/*
 * Root of the languages XML, holding keyword elements directly, with no element wrapping the list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Calretro.Game.Languages.XML
{
    [XmlRoot("languages")]
    public class Languages
    {
        [XmlElement("keyword")]
        public List<Keyword> keywords;
    }
}
