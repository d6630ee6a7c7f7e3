/*
 * Tracks up to four connected game controllers by polling Unity's joystick name list and building
 * a platform-specific ControlBase for each one. Update calls UpdateControls every
 * refreshRepeatTime seconds. Slot i mirrors joystick name i: a missing or blank name frees its
 * slot and raises evtRemoveControl, and a name in an empty slot creates a control and raises
 * evtNewControl. Start turns the invert flags into ±1 multipliers, which are passed to every
 * control created after that.
 */
using UnityEngine;
using System;
using Calretro.Game.ControlPad.Pads;
using Calretro.Game.Singleton;

namespace Calretro.Game.ControlPad {
   public class ControlPadManager : SingleDontDestroy<ControlPadManager> {
      public static readonly int MAX_CONTROLLS_COUNT = 4;

      public float refreshRepeatTime = 0.5f;

      public bool invertStickHorizontal;
      public bool invertStickVertical;
      public bool invertPadHorizontal;
      public bool invertPadVertical;

      public event Action<ControlBase> evtNewControl;
      public event Action<ControlBase> evtRemoveControl;

      public ControlBase this[int i] {
         get {
            // Out-of-range indexes are clamped, so -1 reads slot 0 and 7 reads slot 3. An empty
            // slot returns null.
            return activeControlls[Mathf.Clamp(i, 0, MAX_CONTROLLS_COUNT - 1)];
         }
      }

      private ControlBase[] activeControlls = new ControlBase[MAX_CONTROLLS_COUNT];

      public int controllsCount { get; protected set; }

      private float time;

      private float dirStickVertical = 1.0f;
      private float dirStickHorizontal = 1.0f;
      private float dirPadHorizontal = 1.0f;
      private float dirPadVertical = 1.0f;


      public void Start() {

         // The flags are read only here, so changing them later affects neither new nor existing
         // controls.
         dirStickHorizontal = invertStickHorizontal ? -1.0f : 1.0f;
         dirStickVertical = invertStickVertical ? -1.0f : 1.0f;
         dirPadHorizontal = invertPadHorizontal ? -1.0f : 1.0f;
         dirPadVertical = invertPadVertical ? -1.0f : 1.0f;

      }

      public void Update() {

         // time starts at 0, so the first frame with Time.time above 0 refreshes at once.
         if (Time.time > time) {
            time = Time.time + this.refreshRepeatTime;
            UpdateControls();
         }

      }

      public void UpdateControls() {
         string[] controlsName = Input.GetJoystickNames();

         ControlBase control = null;

         for (int i = 0; i < MAX_CONTROLLS_COUNT; i++) {
            control = activeControlls[i];

            // A joystick list shorter than the slot index, or a null or empty name, counts as a
            // disconnected controller.
            if (i >= controlsName.Length || controlsName[i] == null || controlsName[i].Length <= 0) {
               if (control != null) {
                  controllsCount--;

                  if (evtRemoveControl != null) {
                     evtRemoveControl(control);
                  }

               }
               activeControlls[i] = null;
               continue;
            }

            // An occupied slot keeps its control even if a different name now sits at that index.
            if (control == null) {
               control = MakeRightControler(controlsName[i], i);
               activeControlls[i] = control;
               controllsCount++;

               if (evtNewControl != null) {
                  evtNewControl(control);
               }

            }



         }
      }

      private ControlBase MakeRightControler(string controlName, int index) {
         // Turns slot 0..3 into number 1..4 for the control factory.
         index++; // change number
         switch (Application.platform) {
            case RuntimePlatform.WindowsPlayer: case RuntimePlatform.WindowsEditor: return ControlXbox.MakeControl(controlName, index, dirStickHorizontal, dirStickVertical, dirPadHorizontal, dirPadVertical);
            case RuntimePlatform.OSXPlayer: case RuntimePlatform.OSXEditor: return ControlMac.MakeControl(controlName, index, dirStickHorizontal, dirStickVertical, dirPadHorizontal, dirPadVertical);
            case RuntimePlatform.LinuxPlayer: case RuntimePlatform.LinuxEditor: return ControlLinux.MakeControl(controlName, index, dirStickHorizontal, dirStickVertical, dirPadHorizontal, dirPadVertical);
            case RuntimePlatform.IPhonePlayer: return ControlIOS.MakeControl(controlName, index, dirStickHorizontal, dirStickVertical, dirPadHorizontal, dirPadVertical);
         }
         // Any platform not listed above, Android included, uses the ControlAndroid layout.
         return ControlAndroid.MakeControl(controlName, index, dirStickHorizontal, dirStickVertical, dirPadHorizontal, dirPadVertical);
      }

   }

}
