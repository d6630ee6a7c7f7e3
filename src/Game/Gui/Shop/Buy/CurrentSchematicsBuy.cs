/*
 * Shop slot for a schematic that can be bought only after enough blueprint pieces are collected on
 * a finished level. On enable it checks ownership first. It then looks up the matching level's
 * blueprint and picks either a permanent locked state or the base class's idle-or-available
 * choice. The idle, not-available and already-bought overrides swap the lock graphics for the
 * unlock caption, then hand over to the base state. Buying passes the resulting gun and furnishing
 * to ShopManager and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.SaveDatas.Furnshing.Xml;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.SaveDatas.Shema.Xml;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;

namespace Calretro.Game.Gui.Shop.Buy
{
    using Object = UnityEngine.Object;

    /// <summary>
    /// Чертежи
    /// </summary>
    public class CurrentSchematicsBuy : CurrentBuy
    {
        public ShemaUnit     shemaUnit;
        public GunsList      finalGun;
        public FurnUnit      finalFurn;

        protected GameObject locker;
        protected GameObject unlockName;

        #region Implemented Methods

        public override CategoryType BuyType
        {
            get { return CategoryType.schematics; }
        }

        public override void OnEnable()
        {
            if(  SingleDontDestroy<ShopManager>.instance.IsShemaAdded( shemaUnit ) )
            {
                states = new States( StAlreadyBought, immedeateStart:true );
                buyShow.SetActive( false );
            }
            else
            {
                // Only levels in allLevelsFinish are searched, so blueprints on unfinished levels
                // never unlock the slot. The first level whose name and blueprint type both match
                // is used.
                List<Level> levels = SingleDontDestroy<MapManager>.instance.allLevelsFinish;
                SaveDatas.Map.Xml.Blueprint bluePrint = null;

                foreach( Level item in levels )
                {
                    if( item.blueprint != null && item.name == shemaUnit.levelName )
                    {
                        if( item.blueprint.type == shemaUnit.type )
                        {
                            bluePrint = item.blueprint;
                            break;
                        }
                    }
                }

                // Example: with shemaUnit.count 3, a blueprint showing collected 2 keeps the slot
                // locked, while 3 or more lets it be offered.
                if( bluePrint == null || ( bluePrint.collected < shemaUnit.count ) ) //Если чего не хватает, то заблокировать
                {
                    states = new States( StLock, immedeateStart: true );
                }
                else //иначе просто идти к выбору покупки
                {
                    GoIdleOrAvailable();
                }
            }
        }

        /// <summary>
        /// Unity runs Awake before OnEnable, so locker and unlockName are found before OnEnable can
        /// enter a state that uses them; both "locked" and "unlock_name" children must exist under
        /// this object.
        /// </summary>
        public override void Awake()
        {
            TakeImgs();
            locker = transform.Find( "locked" ).gameObject;
            unlockName = transform.Find( "unlock_name" ).gameObject;
        }

        protected virtual IEnumerator<bool> StLock()
        {
            locker.SetActive( true ); //включить защёлку
            imgOn.SetActive( false );
            imgOff.SetActive( false );
            buy.SetActive( false );
            priceTxt.gameObject.SetActive( false );
            gotIt.SetActive( false );
            unlockName.SetActive( false );//выключить надпись разлока

            // Never ends on its own; the slot stays locked until OnEnable picks a new state.
            while( true )
                yield return true;
        }

        /// <summary>
        /// These overrides contain no yield, so the SetActive calls run as soon as the state method
        /// is called, and the base iterator they return does the rest.
        /// </summary>
        protected override IEnumerator<bool> StIdle()
        {
            locker.SetActive( false ); //отключить защёлку
            unlockName.SetActive( true );//включить надпись разлока

            return base.StIdle();
        }

        protected override IEnumerator<bool> StNotAvailable()
        {
            locker.SetActive( false ); //отключить защёлку
            unlockName.SetActive( true );//включить надпись разлока

            return base.StNotAvailable();
        }

        protected override IEnumerator<bool> StBuyed()
        {
            SingleDontDestroy<ShopManager>.instance.OnAddedShema( shemaUnit, finalGun, finalFurn );
            SingleDontDestroy<ShopManager>.instance.Save();
            states.SetState( StBuyedUntil );

            yield return true;
        }

        protected override IEnumerator<bool> StAlreadyBought()
        {
            locker.SetActive( false ); //отключить защёлку
            unlockName.SetActive( true );//включить надпись разлока

            return base.StAlreadyBought();
        }

        #endregion
    }
}
