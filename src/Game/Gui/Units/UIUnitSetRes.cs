/*
 * Steps a resolution label left or right from horizontal input while selected. CanChangeResolution
 * and StopChane turn this on and off. Idle waits for a nonzero direction while the label is not
 * pressed and passes it to the change state, which steps once and waits for release before going
 * idle again.
 */
namespace Calretro.Game.Gui.Units
{
    using Inputs;
    using Singleton;
    using State;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    
    public class UIUnitSetRes : MonoBehaviour
    {
        public UIUnitLabelRes labelResolution;

        private bool isSelected;
        private float inputDirection
        {
            get
            {
                // Joypad and first keyboard set are added together, so opposite inputs cancel: -1
                // and +1 give 0 and nothing changes.
                float jDir = jControl != null ? jControl.HorizontalDirection.x : 0.0f;
                float kDir = kControl != null ? kControl.HorizontalDirection.x : 0.0f;
                return jDir + kDir;
            }
        }
        private PropertyControl jControl, kControl;
        private States state;

        /// <summary>
        /// Carries the direction from StIdle to StChange and is cleared after use.
        /// </summary>
        private float? msgInput;

        public void Start()
        {
            state = new States(StIdle, true);
        }
        public void Update()
        {
            state.Update();
        }
        public void CanChangeResolution()
        {
            isSelected = true;
        }
        public void StopChane()
        {
            isSelected = false;
        }

         
        private IEnumerator<bool> StIdle()
        {
            InputControl ic = SingleDontDestroy<InputControl>.instance;
            float direction = 0.0f;
            // Controls are fetched each time idle starts; without an InputControl both stay null
            // and the direction reads 0.
            if (ic != null)
            {
                jControl = ic.joypad;
                kControl = ic.keyboardFirst;
            }
            while (true)
            {
                if (isSelected && !labelResolution.isPress)
                {
                    if ((direction = inputDirection) != 0.0f)
                    {
                        msgInput = direction;
                        state.SetState(StChange);
                        break;
                    }
                }
                yield return true;
            }
            yield break;
        }
        private IEnumerator<bool> StChange()
        {
            if (msgInput.Value < 0)
            {
                labelResolution.ChangeLeft();
            }
            else if (msgInput.Value > 0)
            {
                labelResolution.ChangeRight();
            }

            msgInput = null;
            // Waits for the input to return to 0 before going idle, so a held direction steps only
            // once.
            while (inputDirection != 0.0f)
            {
                yield return true;
            }
            state.SetState(StIdle);
            yield break;
        }
    }
}
