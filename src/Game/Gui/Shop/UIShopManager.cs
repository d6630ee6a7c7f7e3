/*
 * Drives the shop screen with a coroutine state machine held in a States object. OnGuyInShop,
 * OnGuyOutShop and OnButtonExit do not act directly. They set named markers and storage on that
 * object, and the active state coroutine reads and clears them on a later Update. StIdle waits for
 * a guy to enter. StGuyInShop then shows the panel and hides the on-screen controls until the guy
 * leaves, and afterwards undoes both. States is created in Start, and Update advances it only once
 * it exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using Calretro.Game.Inputs.VControl;
using UnityEngine.UI;
using Calretro.Game.SaveDatas.Shop;

namespace Calretro.Game.Gui.Shop
{
    public class UIShopManager : SingleTemp<UIShopManager>
    {
        #region MyVariables

        private UIShopCategory uiCategory;
        private UIShopItems uiItems;

        private Text currentCash;

        private States states;

        #endregion

        private Animator anims;

        #region Controlled Variables

        public bool IsShopHide
        {
            // True while animator layer 0 is in its "UI_Shop_idle" state.
            get { return anims.GetCurrentAnimatorStateInfo( 0 ).IsName( "UI_Shop_idle" ); }
        }

        public bool IsOpen
        {
            get{ return states == StGuyInShop; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only the item list gets the guy at once; the state machine picks up the marker and
        /// stored objects on a later Update.
        /// </summary>
        public void OnGuyInShop( Guy guy, ShopTrigger sTrigger )
        {
            uiItems.CurrentGuy = guy;
            states.SetMarkerBool( "guy", true );
            states.SetStorage( "guy", guy );
            states.SetStorage( "trigger", sTrigger );
        }

        /// <summary>
        /// The guy is stored so the shop state can ignore a leave from a different guy.
        /// </summary>
        public void OnGuyOutShop( Guy guy )
        {
            states.SetMarkerBool( "guy out", true );
            states.SetStorage( "guy out", guy );
        }
        
        public void OnCategorySelected( string name )
        {
            uiItems.OnCategorySelected( name );
        }

        /// <summary>
        /// Re-reads the coin total from ShopManager into the counter; it does not itself perform a
        /// purchase.
        /// </summary>
        public void OnBuy()
        {
            currentCash.text = SingleDontDestroy<ShopManager>.instance.allCollectedCoints.ToString();
        }

        public void OnButtonExit()
        {
            states.SetMarkerBool( "clouse-shop", true );
        }
        #endregion

        #region Implemented Methods

        public void Start()
        {
            Transform tm = transform.Find( "Main" );

            uiCategory = tm.Find( "Category" ).GetComponent<UIShopCategory>();
            uiItems = tm.Find( "Items" ).GetComponent<UIShopItems>();
            currentCash = tm.Find( "Cash_Counter" ).GetComponent<Text>();

            anims = transform.GetComponent<Animator>();

            // Fills the cash counter before the shop is first opened.
            OnBuy();

            // Created after every reference is found, because the state coroutines use them.
            states = new States( StIdle, immedeateStart: true );
        }

        public void Update()
        {
            if( states )
                states.Update();
        }

        #endregion

        #region States

        IEnumerator<bool> StIdle()
        {
            // Drops markers and stored objects left over from the previous visit.
            states.CleanMarker();
            states.CleanStorage();

            while( true )
            {
                if( states.GetMarkerBoolAndClean( "guy" ) ) //если зашёл игрок
                {
                    states.SetState( StGuyInShop );
                    break;
                }

                yield return true;
            }
        }

        IEnumerator<bool> StGuyInShop()
        {
            // These are the objects stored by OnGuyInShop just before the "guy" marker switched to
            // this state.
            Guy guy = states.GetStorageAndClean( "guy" ) as Guy;
            ShopTrigger trigger = states.GetStorageAndClean( "trigger" ) as ShopTrigger;

            guy.OnShopIn();
            uiCategory.OnGuyInShop( guy );
            anims.SetBool( "show", true );

            if( SingleTemp<VControl>.instance != null ) //скрыть кнопки управления
                SingleTemp<VControl>.instance.OnHideOn2();

            while( true )
            {
                if( states.GetMarkerBoolAndClean( "guy out" ) )
                {
                    Guy getGuy = states.GetStorageAndClean( "guy out" ) as Guy;

                    // A "guy out" from another guy is consumed here and otherwise ignored.
                    if( getGuy == guy ) //если это тот игрок
                    {
                        states.SetState( StIdle );
                        break;
                    }
                }

                if( states.GetMarkerBoolAndClean( "clouse-shop" ) ) //если нажата кнопка выхода из магазина
                {
                    // The exit button asks the guy to leave, then waits for the "guy out" marker
                    // that OnGuyOutShop sets. This wait does not check which guy sent it.
                    guy.OnShopButtonExit();

                    do yield return true; //подождать пока его не выведет
                    while ( !states.GetMarkerBoolAndClean( "guy out" ) );

                    states.SetState( StIdle );

                    break;
                }

                yield return true;
            }

            // Both exit branches break out of the loop to reach this cleanup, which restores the
            // controls and the trigger and hides the panel.
            if( SingleTemp<VControl>.instance != null ) //показать кнопки управления
                SingleTemp<VControl>.instance.OnHideOff2();

            trigger.OnGuyShopOut(); //сообщить витрине что игрок вышел
            uiCategory.OnGuyOut();
            uiItems.CurrentGuy = null;

            anims.SetBool( "show", false );
        }

        #endregion

    }
}
