/*
 * A pickup box that opens when a Player-tagged collider enters its trigger and can be closed again
 * later. A subclass must call SetOpenCloseObjects with the closed sprite and an open callback. The
 * state machine waits in StateClose for a player and then switches to StateOpen. StateOpen clears
 * IsActive, runs the callback with that collider and plays the blinking open sprite. The box
 * returns to StateClose only after OnCloseAgain or OnResurrection.
 */
namespace Calretro.Game.Units.Boxs
{
    using System.Collections.Generic;
    using Calretro.Game.State;
    using Calretro.Game.Unit;
    using UnityEngine;

    public class BoxGift : MonoBehaviour, IUnitRoot
    {
        public float blinkTime = 3.0f;
        public float blinkFrameTime = 0.2f;
        public float blinkWaitStartTime = 1.2f;

        public bool IsActive { get; protected set; }
        /// <summary>
        /// Default IUnitRoot answers for an object that never moves, jumps or shoots; subclasses
        /// may override them.
        /// </summary>
        public virtual Vector3 Direction { get { return Vector3.zero; } set { } }
        public virtual bool isJumped { get { return false; } }
        public virtual bool isShoots { get { return false; } }
        public virtual bool IsMoved { get { return false; } }
        public virtual bool IsGrounded { get { return false; } }
        public virtual GameObject gObject { get { return this.gameObject; } }

        private States state;
        private System.Action<Collider2D> eventCallBoxOpen;
        private GameObject sprite;
        private SpriteRenderer spriteOpen;
        private Collider2D guyOpen;
        private bool closeAgain;

        public virtual void Start()
        {
            state = new States(StateClose, true);
        }
        public void Update()
        {
            if (state)
            {
                state.Update();
            }
        }

        public void SetOpenCloseObjects(GameObject spr, System.Action<Collider2D> evtCallBox)
        {
            eventCallBoxOpen = evtCallBox;
            sprite = spr;
            // The open sprite is looked up as an "open" sibling of the closed sprite; if there is
            // none, the box opens without a blink.
            Transform t = sprite.transform.parent.Find("open");
            if (t != null)
            {
                spriteOpen = t.GetComponent<SpriteRenderer>();
            }
            else
            {
                spriteOpen = null;
            }
            guyOpen = null;
            closeAgain = false;
            // Rebuilding the state machine and clearing guyOpen and closeAgain restarts the box
            // closed, whatever state it was in.
            state = new States(StateClose, true);
            IsActive = true;
        }

        protected virtual  void ShowSpritesOpenBlink()
        {
            if (eventCallBoxOpen != null)
                eventCallBoxOpen(guyOpen);
            StartCoroutine(BoxOpen());
        }

        protected virtual void ShowSpritesClose()
        {
            sprite.SetActive(true);
        }

        private System.Collections.IEnumerator BoxOpen()
        {
            sprite.SetActive(false);
            if (this.spriteOpen != null)
            {
                spriteOpen.gameObject.SetActive(true);
                spriteOpen.enabled = true;
            }
            // With the default values, the open sprite shows for 1.2 seconds and then toggles
            // every 0.2 seconds until the 3.0-second blink total is reached. That is about 15
            // toggles, after which the open sprite is forced off.
            yield return new WaitForSeconds(blinkWaitStartTime);
            float frameTime = 0;
            do
            {
                yield return new WaitForSeconds(blinkFrameTime);
                frameTime += blinkFrameTime;
                if (spriteOpen != null)
                    spriteOpen.enabled = !spriteOpen.enabled;
            } while (frameTime < blinkTime);
            if (spriteOpen != null)
            {
                this.spriteOpen.enabled = false;
                this.spriteOpen.gameObject.SetActive(false);
            }
        }

        public void OnTriggerEnter2D(Collider2D other)
        {
            string tag = other.tag;
            if (tag == "Player")
            {
                // Only the first player collider is kept, so a second entry while the box waits or
                // is open does not replace the one passed to the callback.
                if (guyOpen == null)
                {
                    guyOpen = other;
                }
            }
        }

        public void OnCloseAgain()
        {
            guyOpen = null;
            closeAgain = true;
            if (spriteOpen != null)
            { 
                spriteOpen.enabled = true;
            }
        }

        public virtual void OnResurrection()
        {
            OnCloseAgain();
        }

        protected virtual IEnumerator<bool> StateClose()
        {
            IsActive = true;
            ShowSpritesClose();
            while (true)
            {
                if (guyOpen != null)
                {
                    state.SetState(StateOpen);
                    break;
                }
                yield return true;
            }
        }

        protected virtual IEnumerator<bool> StateOpen()
        {
            IsActive = false;
            ShowSpritesOpenBlink();
            while (true)
            {
                if (closeAgain)
                {
                    state.SetState(StateClose);
                    break;
                }
                yield return true;
            }
            // These resets run in the same step as the switch to StateClose, so a player who
            // entered in the meantime does not reopen the box at once.
            guyOpen = null;
            closeAgain = false;
        }
    }
}
