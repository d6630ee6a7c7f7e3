/*
 * Drives a character's grenade throws as a coroutine state machine. StStart loads the unlocked
 * count, then StLoadThrows waits out death, and StWait waits until the throw control is released.
 * StIdle then waits for a valid throw request, and StThrow spawns a pooled grenade on one frame of
 * the animation. Each change to currentThrowCount is copied to the GUI grenade counter. The owning
 * Guy is read from the parent in Start, and the state machine steps once per Update.
 */
using UnityEngine;
using System.Collections.Generic;
using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Singleton;
using Calretro.Game.Gui;

using Calretro.Game.Bullets;


namespace Calretro.Game.Units.Player.Grenades
{
    public class Grenade
    :
    MonoBehaviour
    {
        /// <summary>
        /// True only while the state machine is in StThrow.
        /// </summary>
        public bool isThrow { get { return state == StThrow; } }
        public bool isActive { get; set; }

        public bool isThrowCount { get { return currentThrowCount > 0; } }

        private int _currentThrowCount = 0;
        /// <summary>
        /// The setter pushes each new count to the GUI, so assign through this property and not the
        /// backing field.
        /// </summary>
        public int currentThrowCount { get { return _currentThrowCount; } private set { _currentThrowCount = value; uiGrenadeCount = value; } }


        public GameObject bullet;

        /// <summary>
        /// Frame index in the "guy_granade" clip on which the grenade is released.
        /// </summary>
        public int cageThrow = 2;

        public float throwSpeed = 2f;
        public float throwSpeedY = 0.5f;

        public int throwCount = 3; //ile razem

        private States state;

        private Transform pointLeft;
        private Transform pointRight;

        private Guy guy;

        /// <summary>
        /// Write-only; it does nothing when there is no GUIManager instance.
        /// </summary>
        private int uiGrenadeCount
        {
            set
            {
                if (SingleTemp<GUIManager>.instance != null)
                    SingleTemp<GUIManager>.instance.SetGrenadeCount(guy, value);
            }
        }


        /// <summary>
        /// Enables throwing and refills the count to throwCount.
        /// </summary>
        public void OnTakeGreanades()
        {
            OnTakeGrenades(throwCount);
        }

        public void OnTakeGrenades(int count)
        {
            isActive = true;
            currentThrowCount = count;
        }

        public void Awake()
        {
            pointLeft = transform.Find("left");
            pointRight = transform.Find("right");

            isActive = false;
        }

        public void Start()
        {
            guy = transform.parent.GetComponent<Guy>();
            state = new States(StStart, true);

            currentThrowCount = 0;
        }

        public void Update()
        {
            if(state)
                state.Update();
        }

        void ThrowGrenade()
        {
            // The spawn point and the horizontal direction follow the sign of guy.Direction.x; a
            // value of zero counts as right.
            bool isLeft = guy.Direction.x < 0;
            Vector2 position = isLeft ? pointLeft.position : pointRight.position;

            // When the pool returns null no grenade appears, although StThrow has already taken
            // one off the count.
            var go = PoolManager.Instance.Pull(bullet, position, Quaternion.identity);
            if (go != null)
            {
                Rigidbody2D rg = go.GetComponent<Rigidbody2D>();
                BulletBase b = go.GetComponent<BulletBase>();

                rg.WakeUp();
                rg.velocity = ((isLeft) ? Vector3.left : Vector3.right) * throwSpeed + Vector3.up * throwSpeedY;
                // The spin runs against the facing: facing right (x = 1) gives -1000 degrees per
                // second.
                rg.angularVelocity = guy.Direction.x * -1000f;
                b.WhoShoot = guy.gameObject;
            }
        }


        /// <summary>
        /// With grenades unlocked, the count refills to throwCount after a death; otherwise
        /// throwing is disabled and the count drops to zero.
        /// </summary>
        void ResetWhenGuyDie()
        {
            if (SingleTemp<UnlockKnifeAndGrenade>.instance != null && SingleTemp<UnlockKnifeAndGrenade>.instance.isGrenade == true)
            {
                currentThrowCount = throwCount;
            }
            else
            {
                isActive = false;
                currentThrowCount = 0;
            }
        }


        private IEnumerator<bool> StStart()
        {
            if (SingleTemp<UnlockKnifeAndGrenade>.instance != null)
            {
                isActive = SingleTemp<UnlockKnifeAndGrenade>.instance.isGrenade;
                currentThrowCount = isActive ? throwCount : 0;
            }

            // The loop runs once: it yields one frame and then moves to StLoadThrows.
            while (true)
            {
                yield return true;
                state.SetState(StLoadThrows);
                break;
            }
        }

        private IEnumerator<bool> StIdle()
        {
            var mgGuns = guy.mgGuns;
            while (true)
            {
                // A throw needs grenades left, throwing active, mgGuns.anyActiveCount below 1, the
                // throw control pressed and the character not climbing. If mgGuns reports
                // isThrowNow, the state goes to StWait instead of throwing.
                if (currentThrowCount > 0 && isActive == true && mgGuns.anyActiveCount < 1 && guy.IsControlThrow == true && guy.IsClimb == false)
                {
                    if (mgGuns.isThrowNow == true)
                        state.SetState(StWait);
                    else
                        state.SetState(StThrow);

                    break;
                }

                // Death is checked only on frames when no throw starts.
                if (guy.isDie == true)
                {
                    ResetWhenGuyDie();
                    state.SetState(StLoadThrows);
                    break;
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StThrow()
        {
            // isThrown makes sure the grenade spawns once, even if the frame index stays at
            // cageThrow for several updates.
            bool isThrown = false;
            while (true)
            {
                // The state ends only when the "guy_granade" clip reports its end; until then
                // StThrow keeps yielding.
                if (guy.mgAnims.CurrentClipName == "guy_granade" && guy.mgAnims.isEndAnimation == true)
                {
                    state.SetState(StWait);
                    break;
                }

                int currentAnimationCage = guy.mgAnims.CurrentClipIndex;

                if (!isThrown && guy.mgAnims.CurrentClipName == "guy_granade" && currentAnimationCage == cageThrow)
                {
                    isThrown = true;

                    currentThrowCount--;
                    ThrowGrenade();
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StWait()
        {
            // Waits until the character is alive and the throw control is released, so holding the
            // control does not throw again and again.
            while (guy.isDie == true || guy.IsControlThrow == true)
                yield return true;

            state.SetState(StIdle);

        }

        /// <summary>
        /// The do-while yields at least one frame before checking death, then keeps waiting while
        /// the character is dead.
        /// </summary>
        private IEnumerator<bool> StLoadThrows()
        {
            do
            {
                yield return true;
            }
            while (guy.isDie == true);

            state.SetState(StWait);
        }
    }
}
