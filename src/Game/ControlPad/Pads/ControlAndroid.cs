/*
 * Builds an Android controller mapping, chosen by the joystick name that Unity reports.
 * MakeControl tests the name against the known controller strings and hands off to one of four
 * factories. Each factory creates the control through ControlBase.Make and fills in the button and
 * axis names for that joystick number. Controls marked as the amazon type then read Start and Back
 * from fixed keys instead of from mapped buttons.
 */
using UnityEngine;

using Calretro.Game.Singleton;

namespace Calretro.Game.ControlPad.Pads {
   public class ControlAndroid : ControlBase {

      /// <summary>
      /// These are matched as substrings of the reported name using String.Contains, which is
      /// ordinal and case-sensitive.
      /// </summary>
      public static readonly string CONTROL_NAME_NVIDIA = @"NVIDIA Corporation NVIDIA Controller";
      public static readonly string CONTROL_NAME_STEEL_BROADCOM = @"Broadcom Bluetooth HID";
      public static readonly string CONTROL_NAME_STEEL_FREE = @"SteelSeries FREE";
      public static readonly string CONTROL_NAME_AMAZON = @"Amazon Fire Game Controller";

      /// <summary>
      /// amazon switches the Start and Back properties to key codes. other keeps the base class
      /// behaviour.
      /// </summary>
      private enum TypeId { amazon, other }

      private TypeId typeId = TypeId.other;


      /// <summary>
      /// Amazon controls report Start through KeyCode.Menu. The held, pressed and released variants
      /// below follow the same split.
      /// </summary>
      public override bool isButtonStart {
         get {
            if (typeId == TypeId.amazon) {
               return Input.GetKey(KeyCode.Menu);
            }

            // Non-Amazon controls use ControlBase's handling of the mapped Start button.
            return base.isButtonStart;
         }
      }

      public override bool isButtonPressStart {
         get {
            if (typeId == TypeId.amazon) {
               return Input.GetKeyDown(KeyCode.Menu);
            }

            return base.isButtonPressStart;
         }
      }

      public override bool isButtonUpStart {
         get {
            if (typeId == TypeId.amazon) {
               return Input.GetKeyUp(KeyCode.Menu);
            }

            return base.isButtonUpStart;
         }
      }

      /// <summary>
      /// Amazon controls report Back through KeyCode.Escape, in its held, pressed and released
      /// forms.
      /// </summary>
      public override bool isButtonBack {
         get {
            if (typeId == TypeId.amazon) {
               return Input.GetKey(KeyCode.Escape);
            }

            return base.isButtonBack;
         }
      }

      public override bool isButtonPressBack {
         get {
            if (typeId == TypeId.amazon) {
               return Input.GetKeyDown(KeyCode.Escape);
            }

            return base.isButtonPressBack;
         }
      }

      public override bool isButtonUpBack {
         get {
            if (typeId == TypeId.amazon) {
               return Input.GetKeyUp(KeyCode.Escape);
            }

            return base.isButtonUpBack;
         }
      }



      /// <summary>
      /// Buttons 0 to 5 go to A, B, X, Y, Left and Right, and buttons 10 and 11 to Start and Back.
      /// The triggers use axes 13 and 12, the D-pad axes 5 and 6, and the right stick axes 3 and 4.
      /// </summary>
      protected static ControlAndroid MakeNvidia(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV) {
         // id is the 1-based joystick number passed on by ControlPadManager, and every button and
         // axis name is built from it.
         ControlAndroid ctrl = ControlBase.Make<ControlAndroid>(name, id, dirSH, dirSV, dirPH, dirPV);

         ctrl.nameButtonA = GetButtonName(id, 0);
         ctrl.nameButtonB = GetButtonName(id, 1);
         ctrl.nameButtonX = GetButtonName(id, 2);
         ctrl.nameButtonY = GetButtonName(id, 3);
         ctrl.nameButtonLeft = GetButtonName(id, 4);
         ctrl.nameButtonRight = GetButtonName(id, 5);
         ctrl.nameButtonStart = GetButtonName(id, 10);
         ctrl.nameButtonBack = GetButtonName(id, 11);

         ctrl.nameTriggerLeft = GetAxis(id, 13);
         ctrl.nameTriggerRight = GetAxis(id, 12);
         ctrl.nameDPadHorizontal = GetAxis(id, 5);
         ctrl.nameDPadVertical = GetAxis(id, 6);

         ctrl.nameStickLeftHorizontal = GetXAxis(id);
         ctrl.nameStickLeftVertical = GetYAxis(id);
         ctrl.nameStickRightHorizontal = GetAxis(id, 3);
         ctrl.nameStickRightVertical = GetAxis(id, 4);

         return ctrl;
      }

      /// <summary>
      /// Uses the same buttons as MakeNvidia, but the triggers read axes 12 and 11 and the right
      /// stick reads axes 4 and 5.
      /// </summary>
      protected static ControlAndroid MakeSteel(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV) {
         ControlAndroid ctrl = ControlBase.Make<ControlAndroid>(name, id, dirSH, dirSV, dirPH, dirPV);



         ctrl.nameButtonA = GetButtonName(id, 0);
         ctrl.nameButtonB = GetButtonName(id, 1);
         ctrl.nameButtonX = GetButtonName(id, 2);
         ctrl.nameButtonY = GetButtonName(id, 3);
         ctrl.nameButtonLeft = GetButtonName(id, 4);
         ctrl.nameButtonRight = GetButtonName(id, 5);
         ctrl.nameButtonStart = GetButtonName(id, 10);
         ctrl.nameButtonBack = GetButtonName(id, 11);


         ctrl.nameTriggerLeft = GetAxis(id, 12);
         ctrl.nameTriggerRight = GetAxis(id, 11);
         ctrl.nameDPadHorizontal = GetAxis(id, 5);
         ctrl.nameDPadVertical = GetAxis(id, 6);

         ctrl.nameStickLeftHorizontal = GetXAxis(id);
         ctrl.nameStickLeftVertical = GetYAxis(id);
         ctrl.nameStickRightHorizontal = GetAxis(id, 4);
         ctrl.nameStickRightVertical = GetAxis(id, 5);

         return ctrl;
      }

      /// <summary>
      /// Assigns no Start or Back button names, because the typeId overrides read those from keys.
      /// The axis layout matches MakeNvidia.
      /// </summary>
      protected static ControlAndroid MakeAmazon(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV) {
         ControlAndroid ctrl = ControlBase.Make<ControlAndroid>(name, id, dirSH, dirSV, dirPH, dirPV);
         // Setting amazon here routes Start and Back for this instance to the key overrides.
         ctrl.typeId = TypeId.amazon;

         ctrl.nameButtonA = GetButtonName(id, 0);
         ctrl.nameButtonB = GetButtonName(id, 1);
         ctrl.nameButtonX = GetButtonName(id, 2);
         ctrl.nameButtonY = GetButtonName(id, 3);
         ctrl.nameButtonLeft = GetButtonName(id, 4);
         ctrl.nameButtonRight = GetButtonName(id, 5);

         ctrl.nameTriggerLeft = GetAxis(id, 13);
         ctrl.nameTriggerRight = GetAxis(id, 12);
         ctrl.nameDPadHorizontal = GetAxis(id, 5);
         ctrl.nameDPadVertical = GetAxis(id, 6);

         ctrl.nameStickLeftHorizontal = GetXAxis(id);
         ctrl.nameStickLeftVertical = GetYAxis(id);
         ctrl.nameStickRightHorizontal = GetAxis(id, 3);
         ctrl.nameStickRightVertical = GetAxis(id, 4);

         return ctrl;
      }

      /// <summary>
      /// Fallback layout for unrecognised names, identical to MakeNvidia.
      /// </summary>
      protected static ControlAndroid MakeDefault(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV) {
         ControlAndroid ctrl = ControlBase.Make<ControlAndroid>(name, id, dirSH, dirSV, dirPH, dirPV);

         ctrl.nameButtonA = GetButtonName(id, 0);
         ctrl.nameButtonB = GetButtonName(id, 1);
         ctrl.nameButtonX = GetButtonName(id, 2);
         ctrl.nameButtonY = GetButtonName(id, 3);
         ctrl.nameButtonLeft = GetButtonName(id, 4);
         ctrl.nameButtonRight = GetButtonName(id, 5);
         ctrl.nameButtonStart = GetButtonName(id, 10);
         ctrl.nameButtonBack = GetButtonName(id, 11);

         ctrl.nameTriggerLeft = GetAxis(id, 13);
         ctrl.nameTriggerRight = GetAxis(id, 12);
         ctrl.nameDPadHorizontal = GetAxis(id, 5);
         ctrl.nameDPadVertical = GetAxis(id, 6);

         ctrl.nameStickLeftHorizontal = GetXAxis(id);
         ctrl.nameStickLeftVertical = GetYAxis(id);
         ctrl.nameStickRightHorizontal = GetAxis(id, 3);
         ctrl.nameStickRightVertical = GetAxis(id, 4);

         return ctrl;
      }


      /// <summary>
      /// The tests run in this order, so a name that contains both the NVIDIA string and another
      /// one gets the NVIDIA layout. A name that matches none falls through to MakeDefault.
      /// </summary>
      public static ControlAndroid MakeControl(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV) {
         if (name.Contains(CONTROL_NAME_NVIDIA)) {
            return MakeNvidia(name, id, dirSH, dirSV, dirPH, dirPV);
         }

         if (name.Contains(CONTROL_NAME_STEEL_BROADCOM) || name.Contains(CONTROL_NAME_STEEL_FREE)) {
            return MakeSteel(name, id, dirSH, dirSV, dirPH, dirPV);
         }

         if (name.Contains(CONTROL_NAME_AMAZON)) {
            return MakeAmazon(name, id, dirSH, dirSV, dirPH, dirPV);
         }

         return MakeDefault(name, id, dirSH, dirSV, dirPH, dirPV);

      }



   }
}
