/*
 * Shop slot for a single gun. On enable it asks ShopManager whether the gun in type is already
 * owned. If so, it goes straight to the bought state with the buy panel hidden; if not, it hands
 * off to the base class's idle-or-available choice. Buying records the gun, saves, then moves on.
 */
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Shop;

namespace Calretro.Game.Gui.Shop.Buy
{
    using Object = UnityEngine.Object;

    /// <summary>
    /// Покупка оружия
    /// </summary>
    public class CurrentGunBuy : CurrentBuy
    {
        public GunsList type = GunsList.SH_laser;

        #region Implemented Methods

        public override CategoryType BuyType
        {
            get { return CategoryType.weapons; }
        }

        public override void OnEnable()
        {
            if(  SingleDontDestroy<ShopManager>.instance.IsGunAdded( type ) )
            {
                states = new States( StAlreadyBought, immedeateStart:true );
                buyShow.SetActive( false );
            }
            else
            {
                GoIdleOrAvailable();
            }
        }

        protected override IEnumerator<bool> StBuyed()
        {
            // Save runs right after the gun is recorded, so the purchase is stored before the
            // state changes.
            SingleDontDestroy<ShopManager>.instance.OnAddGun( type );
            SingleDontDestroy<ShopManager>.instance.Save();
            states.SetState( StBuyedUntil );

            yield return true;
        }

        #endregion
    }
}
