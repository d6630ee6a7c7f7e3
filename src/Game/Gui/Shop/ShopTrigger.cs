/*
 * Watches a rectangular zone for a living player who pushes up, and tells UIShopManager that this
 * player entered the shop. A state machine driven from Update switches between StIdle and
 * StInShop. StIdle polls the zone every frame. StInShop waits for the player to release up, then
 * waits for OnGuyShopOut before going back to idle. msgGuy carries the chosen player between the
 * two states, and msgGuyOut is the flag set from outside.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Units.Teleports;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Player;
using Calretro.Game.Unit;

namespace Calretro.Game.Gui.Shop
{
    /// <summary>
    /// триггер витрины магазина.
    /// </summary>
    public class ShopTrigger : MonoBehaviour
    {
        public TeleBetweenPoints.Trigger trigger;

        #region My variables

        private States   states;
        private bool     msgGuyOut = false;
        private Guy      msgGuy = null;

        #endregion

        #region My methods

        /// <summary>
        /// Zone centre in world space: the object's position plus the trigger's local offset.
        /// </summary>
        private Vector2 TriggerPosition
        {
            get { return ( Vector2 )transform.position + trigger.position; }
        }

        protected Guy[] GuyInTelepo
        {
            get
            {
                // Corners of the zone: at position (10, 0) with offset (0, 1) and size (4, 2), the
                // area spans (8, 0) to (12, 2).
                Vector2 first = TriggerPosition - trigger.size * .5f;
                Vector2 second = TriggerPosition + trigger.size * .5f;

                Collider2D[] c2ds = Physics2D.OverlapAreaAll( first, second, LayersManager.LAYER_MASK_PLAYER );
                List<Guy> guys = new List<Guy>();

                foreach( Collider2D item in c2ds )
                {
                    if( item.tag == "Player" ) //если игрок
                    {
                        Guy guy = item.GetComponent<Guy>(); //получить компонент игрока

                        // Colliders without a Guy component are skipped, and so are dead players.
                        if( !guy || guy.isDie )
                            continue;

                        guys.Add( guy ); //добавить его как проотенциального в группу
                    }
                }

                return guys.ToArray();
            }
        }

        #endregion

        #region Monobehaviour

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube( TriggerPosition, trigger.size );
        }

        #endregion

        #region Methods

        public void OnGuyShopOut()
        {
            msgGuyOut = true;
        }

        #endregion

        #region Implemented Monobehaviour

        public void Start()
        {
            states = new States( StIdle, immedeateStart: true );
        }

        public void Update()
        {
            if( states )
                states.Update();
        }

        #endregion

        #region States

        private IEnumerator<bool> StIdle()
        {
            while( true )
            {
                bool isGuyInside = false;

                foreach( Guy item in GuyInTelepo )
                {
                    if( item.IsControlUp ) //пройден коэффициент движения вдоль триггера
                    {
                        isGuyInside = true; //тригер активирован
                        msgGuy = item; //записать активного игрока

                        states.SetState( StInShop ); //перейти в состояние
                        // Only the first player in the zone who pushes up is taken, even if
                        // several qualify.
                        break; //да нам у найти одного довольно
                    }
                }

                if( isGuyInside )
                    break;

                yield return true;
            }
        }

        private IEnumerator<bool> StInShop()
        {
            SingleTemp<UIShopManager>.instance.OnGuyInShop( msgGuy, this ); //отсылка в ui что чел зашёл в магазин

            // The do-while yields at least once before checking, then keeps waiting while the same
            // player still holds up.
            do yield return true; //ждём пока игрок отложит джаст.

            while ( msgGuy.IsControlUp );

            msgGuy = null;

            while( true )
            {
                if( msgGuyOut ) //если игрок покинул магазин
                {
                    msgGuyOut = false;
                    states.SetState( StIdle );

                    break;
                }

                yield return true;
            }
        }

        #endregion
    }
}
