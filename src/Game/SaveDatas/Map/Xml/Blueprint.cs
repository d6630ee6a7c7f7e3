/*
 * Per-level blueprint record: how many new parts were collected there and which blueprint they
 * belong to, stored by enum name.
 */
using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Map.Xml
{
    /// <summary>
    /// Zebrane czesci schematu w levelu
    /// </summary>
    public class Blueprint
    {
        public enum Type { first, second, third, fourth, fifth, sixth, seventh }

        [XmlAttribute("collected")]
        public int collected;
        [XmlAttribute("type")]
        public Type type;
    }
}
