/*
 * XML root achieves, with one achieve element per unlocked name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Achieve.Xml
{
    [XmlRoot("achieves")]
    public class Achieves
    {
        [XmlElement("achieve")]
        public List<string> names = new List<string>();
    }
}
