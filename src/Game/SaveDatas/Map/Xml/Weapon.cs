using System.Xml.Serialization;

namespace Calretro.Game.SaveDatas.Map.Xml
{
    /// <summary>
    /// Bron zebrana w levelu
    /// </summary>
    public class Weapon
    {
        /// <summary>
        /// Holds one of the strings collected through MapManager.OnCollectGun.
        /// </summary>
        [XmlAttribute("name")]
        public string name;
    }
}
