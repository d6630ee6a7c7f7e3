/*
 * A weapon lying in the level that a player can pick up. A small coroutine state machine drives
 * it. StIdle blocks pickup for collectWeaponTime. StWaitForGuy then polls every frame for a player
 * inside colliSize and hands itself to that player's mgGuns.TakeNewGun; meanwhile it keeps a
 * linked weapon box open and, outside co-op, switches to StDisappear after disappearTime. The
 * states are rebuilt in OnEnable, so a pooled instance restarts at StIdle.
 */
using Calretro.Game;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Respawn;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using Calretro.Game.Units.Boxs;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Units.Player.Guns
{
    public class ThrowedGun : MonoBehaviour
    {
        public GunsList throwedGun = GunsList.heavy;

        // хитбокс возможности взять
        public Vector2 colliPosition;
        public float colliSize = 0.5f;

        public GameObject disappearObject;

        [Tooltip("time when it can be recollected agan")]
        public float collectWeaponTime = 0.9f;
        public float disappearTime = 10f;

        /// <summary>
        /// Set by a weapon box that spawned this gun. While the gun waits for a player, the box is
        /// pinged once a second, and the reference is cleared when waiting ends.
        /// </summary>
        public BoxWeapon boxGun { get; set; }

        private States states;

        public void OnDrawGizmos()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, colliSize);
        }

        public void OnEnable()
        {
            states = new States(StIdle, true);
        }

        /// <summary>
        /// Reading this is not a pure check: on success it already hands this gun to the player
        /// through TakeNewGun and notifies any FirstAddGun component. Only the single collider
        /// returned by OverlapCircle on the player layer is examined, and it must carry the Player
        /// tag and a Guy.
        /// </summary>
        private bool isGuyTake
        {
            get
            {
                Collider2D col = Physics2D.OverlapCircle(transform.position, colliSize, LayersManager.LAYER_MASK_PLAYER);

                if (col != null)
                {
                    if (col.tag == "Player")
                    {
                        Guy player = col.GetComponent<Guy>();
                        if (player == null)
                        {
                            return false;
                        }

                        player.mgGuns.TakeNewGun = this;

                        FirstAddGun fAddGun = GetComponent<FirstAddGun>();
                        if (fAddGun)
                        {
                            fAddGun.OnTake(this);
                        }

                        return true;
                    }
                }

                return false;
            }
        }

        public void Update()
        {
            if (states)
            {
                states.Update();
            }
        }

        private static readonly float TIME_WAIT_FOR_DESTROY = 3f;

        private IEnumerator<bool> StIdle()
        {
            // Pickup is blocked until this moment: a gun dropped at t=5 with collectWeaponTime 0.9
            // becomes collectable after t=5.9.
            float currentHoldDetectionTime = Time.time + collectWeaponTime;

            while (true)
            {
                if (Time.time > currentHoldDetectionTime)
                {
                    states.SetState(StWaitForGuy);
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StWaitForGuy()
        {
            float currentDisappearTime = Time.time + disappearTime;
            float time = Time.time + 1f;

            while (true)
            {
                if (isGuyTake)
                {
                    states.SetState(StTake);
                    break;
                }

                // The timeout applies only when both singletons exist and the game is not co-op;
                // otherwise the gun waits indefinitely.
                if (ContainerMulitPlayer.instance != null && Respawn.Respawn.instance != null)
                {
                    if (!Respawn.Respawn.instance.isCoOp && Time.time > currentDisappearTime)
                    {
                        states.SetState(StDisappear);
                        break;
                    }
                }

                if (boxGun != null)
                {
                    if (Time.time > time)
                    {
                        time = Time.time + 1f;
                        boxGun.OnStillBeOpen();
                    }
                }

                yield return true;
            }

            // Reached after either break, so the box is released whether the gun was taken or
            // disappeared.
            boxGun = null;
        }

        /// <summary>
        /// Final state after pickup; nothing more happens here.
        /// </summary>
        private IEnumerator<bool> StTake()
        {
            while (true) yield return true;
        }

        private IEnumerator<bool> StDisappear()
        {
            GameObject disappear = null;
            if (disappearObject != null)
            {
                disappear = PoolManager.Instance.Pull(disappearObject, transform.position, transform.rotation);
            }

            // With a FirstAddGun component, the gun goes to its OnTake instead of back to the
            // pool.
            FirstAddGun fg = GetComponent<FirstAddGun>();
            if (fg != null)
            {
                fg.OnTake(this);
            }
            else
            {
                PoolManager.Instance.Push(gameObject);
            }

            // The pulled disappear effect is returned after TIME_WAIT_FOR_DESTROY seconds, counted
            // only while this state keeps being updated.
            float time = Time.time + TIME_WAIT_FOR_DESTROY;
            do
            {
                yield return true;
            } while (Time.time < time);

            if (disappear != null)
            {
                PoolManager.Instance.Push(disappear);
            }

            while (true) yield return true;
        }
    }
}
