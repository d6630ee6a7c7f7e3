/*
 * Rebinds one keyboard action row. OnGUI stores key-down events in a read-once slot, but only
 * while the row is active. Idle waits for a trigger key or button; a key then accepted by
 * PropertyKey is checked against all four players' bindings and swapped where it clashes, while
 * Escape or the pad's back button cancels.
 */
using Calretro.Game.GUI;
using Calretro.Game.GUI.CoOp;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Gui
{
    public class UIManagerInputKey : UIInputBase
    {
        public enum KeyIndex
        {
            one, two, three, four
        }
        public KeyIndex indexKey;

        // Statemachine
        States state;

        KeyCode? _pressedKey;

        /// <summary>
        /// Reading returns the stored key and clears it, so each press is consumed by one read;
        /// several presses between reads keep only the last.
        /// </summary>
        private KeyCode? pressedKey
        {
            get
            {
                var p = _pressedKey;
                _pressedKey = null;

                return p;
            }
            set
            {
                _pressedKey = value;
            }
        }

        public void OnGUI()
        {
            // Keys are not recorded while the row is inactive, so stray presses are not left
            // waiting in the slot.
            if (!this.isKeyActive) return;

            Event e = Event.current;

            if (e != null)
            {
                if (e.isKey && e.type == EventType.keyDown)
                {
                    this.pressedKey = e.keyCode;
                }
            }
        }

        // Use this for initialization
        public void Start()
        {
            state = new States(StIdle, true);
        }

        // Update is called once per frame
        public void Update()
        {
            state.Update();
        }

        public void Check(KeyCode? newKey)
        {
            // Canvases are searched in order key1 to key4, stopping at the first one where a swap
            // happens; if no canvas swaps, the row takes the new key directly.
            var ic = SingleTemp<UIManagerInput>.instance.key1;
            if (TrySwap(ic, newKey)) return;

            ic = SingleTemp<UIManagerInput>.instance.key2;
            if (TrySwap(ic, newKey)) return;

            ic = SingleTemp<UIManagerInput>.instance.key3;
            if (TrySwap(ic, newKey)) return;

            ic = SingleTemp<UIManagerInput>.instance.key4;
            if (TrySwap(ic, newKey)) return;

            this.Txt = newKey;
        }

        private bool TrySwap(InputCanvas ic, KeyCode? newKey)
        {
            // Actions are tried in the order up, down, left, right, shoot, throwGun, jump; on the
            // first returned key the canvas refreshes its values, and this row takes that key.
            KeyCode? oldKey = ic.up.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            oldKey = ic.down.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            oldKey = ic.left.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            oldKey = ic.right.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            oldKey = ic.shoot.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            oldKey = ic.throwGun.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            oldKey = ic.jump.SwapKey(newKey, this.Txt);

            if (oldKey != null)
            {
                ic.RewriteValues();
                this.Txt = oldKey;

                return true;
            }

            return false;
        }

        //
        // States
        //

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // The getter clears the key here, so the key that activated the row cannot be
                // reused as the new binding in StWaitForKey.
                if (PropertyKey.IsKeyRight(this.pressedKey, true) || this.IsSomeButtonPressed)
                {
                    if (this.isKeyActive)
                    {
                        state.SetState(StWaitForKey);

                        break;
                    }
                }

                yield return true;
            }
        }

        private IEnumerator<bool> StWaitForKey()
        {
            {
                while (true)
                {
                    // Read once per frame; the slot is cleared whether or not the key is used.
                    KeyCode? key = this.pressedKey;

                    if (key != null)
                    {
                        if (PropertyKey.IsKeyRight(key, false))
                        {
                            this.Check(key);
                            this.UnCheck();

                            break;
                        }

                        // Escape cancels only when PropertyKey has not already accepted it as a
                        // binding.
                        if (key == KeyCode.Escape)
                        {
                            this.OnlyUnCheck();

                            break;
                        }
                    }

                    // The pad's back button also cancels, even when no key was pressed.
                    if (SingleDontDestroy<InputControl>.instance.controlHandling.JoyBack)
                    {
                        this.OnlyUnCheck();

                        break;
                    }

                    yield return true;
                }
            }

            state.SetState(StIdle);
        }
    }
}
