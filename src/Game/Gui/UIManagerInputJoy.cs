/*
 * Rebinds one gamepad action row. The row idles until it is activated, waits until no button is
 * held, and then takes the first of A, B, X or Y pressed. If that button already belongs to the
 * jump, throw or shoot action, a swap is attempted so the bindings stay distinct. Escape or the
 * pad's back button cancels without changing anything.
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
    public class UIManagerInputJoy : UIInputBase
    {
        // Statemachine
        States states;

        public void Start()
        {
            states = new States(StIdle, true);
        }

        // Update is called once per frame
        public void Update()
        {
            states.Update();
        }

        private void Check(string newButton)
        {
            // Actions are tried in the order jump, throwGun, shoot; the first SwapJoy that returns
            // a value supplies this row's button, and the rest are skipped. If none returns, the
            // row simply takes the pressed button.
            var oldButton = Canvas.jump.SwapJoy(newButton, StringTxt);

            if (oldButton != null)
            {
                StringTxt = oldButton;
                return;
            }

            oldButton = Canvas.throwGun.SwapJoy(newButton, StringTxt);

            if (oldButton != null)
            {
                StringTxt = oldButton;
                return;
            }

            oldButton = Canvas.shoot.SwapJoy(newButton, StringTxt);

            if (oldButton != null)
            {
                StringTxt = oldButton;
                return;
            }

            StringTxt = newButton;
        }

        //
        // States
        //

        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (this.isKeyActive)
                {
                    states.SetState(StWaitForKey);

                    break;
                }

                yield return true;
            }
        }

        /// <summary>
        /// The wait on held buttons runs first, so the press that activated the row is not taken as
        /// the new binding.
        /// </summary>
        private IEnumerator<bool> StWaitForKey()
        {
            {
                while (this.IsSomeButtonPressed) yield return true;

                ControllerHandling ch = SingleDontDestroy<InputControl>.instance.controlHandling;

                while (true)
                {
                    // When several buttons are pressed in the same frame, the order A, B, X, Y
                    // decides which one is used.
                    if (ch.IsButton("A"))
                    {
                        this.Check("A");
                        // A new binding ends with UnCheck, while cancelling ends with OnlyUnCheck;
                        // both then return to idle.
                        this.UnCheck();

                        break;
                    }

                    if (ch.IsButton("B"))
                    {
                        this.Check("B");
                        this.UnCheck();

                        break;
                    }

                    if (ch.IsButton("X"))
                    {
                        this.Check("X");
                        this.UnCheck();

                        break;
                    }

                    if (ch.IsButton("Y"))
                    {
                        this.Check("Y");
                        this.UnCheck();

                        break;
                    }

                    if (Input.GetKey(KeyCode.Escape) || ch.JoyBack)
                    {
                        this.OnlyUnCheck();

                        break;
                    }

                    yield return true;
                }
            }

            states.SetState(StIdle);
        }
    }
}
