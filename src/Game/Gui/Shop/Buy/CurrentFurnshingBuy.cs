/*
 * Furnishing version of the shop item. If the shop manager already lists the unit by name it goes
 * straight to the owned look, otherwise it uses the base affordability check. After a purchase it
 * adds the unit to the shop manager, saves, and stays in StBuyedUntil.
 */
using Calretro.Game.SaveDatas.Shop;
namespace Calretro.Game.Gui.Shop.Buy
{
    using SaveDatas.Furnshing.Xml;
    using Singleton;
    using State;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    
    public class CurrentFurnshingBuy : CurrentBuy
    {
        public override CategoryType BuyType
        {
            get
            {
                return CategoryType.furnishing;
            }
        }
        public FurnUnit unit;

        public override void OnEnable()
        {
            if (SingleDontDestroy<ShopManager>.instance.IsFurnishingAdded(unit.name))
            {
                states = new States(StAlreadyBought, true);
                // buyShow comes from TakeImgs in Awake, which Unity runs before OnEnable on the
                // same object.
                buyShow.SetActive(false);
            }
            else
            {
                GoIdleOrAvailable();
            }
        }
        protected override IEnumerator<bool> StBuyed()
        {
            SingleDontDestroy<ShopManager>.instance.OnAddedFurnshingUnit(unit);
            SingleDontDestroy<ShopManager>.instance.Save();
            states.SetState(StBuyedUntil);

            yield return true;
        }
    }
}
