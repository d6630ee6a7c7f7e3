/*
 * Root "shop" element of the shop save document, holding the owned weapons, the coin total, and
 * the furnishing and schema sub-documents as child elements.
 */
using System.Xml.Serialization;
using Calretro.Game.SaveDatas.Furnshing.Xml;
using Calretro.Game.SaveDatas.Shema.Xml;

namespace Calretro.Game.SaveDatas.Shop.Xml
{
    [XmlRoot("shop")]
    public class Shop
    {
        [XmlElement("weapons")]public Weapons weapons;
        [XmlElement("allCoins")]public int allCoins;

        [XmlElement("furnshings")]public Furnshings furnshings;
        [XmlElement("shema")]public Shema.Xml.Shema shema;
    }
}
