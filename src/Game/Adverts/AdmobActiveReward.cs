/*
 * Shows a rewarded ad when a living player inside a trigger box presses and then releases up. A
 * small state machine alternates between waiting for a player holding up and waiting for that same
 * player to release it. The ad request goes to the persistent AdvertAdmob singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Unit;
using Calretro.Game.State;
using Calretro.Game.Singleton;
using Calretro.Game.Units.Teleports;
using Calretro.Game.Units.Player;

namespace Calretro.Game.Adverts
{
    public class AdmobActiveReward : MonoBehaviour
    {
        public TeleBetweenPoints.Trigger trigger;

        private States states;
        private Guy msgGuy;

        /// <summary>
        /// trigger.position is an offset from this object's position.
        /// </summary>
        private Vector2 TriggerPosition
        {
            get { return (Vector2)transform.position + trigger.position; }
        }

        /// <summary>
        /// Collects the living Guy of every Player-tagged collider on the player layer inside the
        /// trigger box. Colliders without a Guy, and dead guys, are skipped.
        /// </summary>
        protected Guy[] GuyInTelepo
        {
            get
            {
                Vector2 min = TriggerPosition - (trigger.size * 0.5f);
                Vector2 max = TriggerPosition + (trigger.size * 0.5f);
                Collider2D[] cols = Physics2D.OverlapAreaAll(min, max, LayersManager.LAYER_MASK_PLAYER);
                List<Guy> guys = new List<Guy>();
                foreach (Collider2D it in cols)
                {
                    if (it.tag == "Player")
                    {
                        Guy guy = it.GetComponent<Guy>();
                        if (!guy || guy.isDie)
                            continue;

                        guys.Add(guy);
                    }
                }
                return guys.ToArray();
            }
        }

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(TriggerPosition, trigger.size);
        }

        public void Start()
        {
            // The state machine starts in StIdle.
            states = new States(StIdle, true);
        }

        public void Update()
        {
            if (states)
            {
                states.Update();
            }
        }

        /// <summary>
        /// Checks each frame for any player in the box holding up. The first one found is
        /// remembered, the state switches to StShowReward, and this enumerator ends.
        /// </summary>
        IEnumerator<bool> StIdle()
        {
            while(true)
            {
                bool isGuyInside = false;
                foreach(Guy it in GuyInTelepo)
                {
                    if(it.IsControlUp)
                    {
                        isGuyInside = true;
                        msgGuy = it;
                        states.SetState(StShowReward);
                        break;
                    }
                }

                if (isGuyInside)
                    break;
                yield return true;
            }
        }

        /// <summary>
        /// Yields at least once, then waits while the remembered player still holds up. The ad is
        /// requested on release, not on press.
        /// </summary>
        IEnumerator<bool> StShowReward()
        {
            do
            {
                yield return true;
            } while (msgGuy.IsControlUp);

            msgGuy = null;
            states.SetState(StIdle);
            // ShowReward does nothing unless a rewarded ad is loaded, so a release with no ad
            // ready just returns to idle.
            SingleDontDestroy<AdvertAdmob>.instance.ShowReward();
        }
    }
}
