/*
 * Builds a control whose face buttons, shoulder buttons and D-pad are read through Unity key codes
 * rather than Input Manager button names. MakeControl always goes to MakeMFI. MakeMFI calls the
 * base Make and then uses GetButton to pick, for each of these inputs, the key code of the
 * joystick numbered by id. Start, Back, triggers and sticks still use Input Manager names, so
 * their reads go through the base getters. The key-code fields are private to this class and set
 * only in MakeMFI.
 */
using UnityEngine;

namespace Calretro.Game.ControlPad
{
	namespace Pads
	{
		public class ControlIOS : ControlBase
		{
			//--------------------------------------------------------
			public static readonly string CONTROL_STEEL_NAME_FREE = "Zeemote: SteelSeries FREE";

			protected static ControlIOS MakeMFI(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				ControlIOS instance = ControlIOS.Make<ControlIOS>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonStart = ControlBase.GetButtonName(id, 0);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 0);
				// GetButton picks by id, so id 2 yields Joystick2Button14 for A. An id outside 1
				// to 4 falls back to the joystick-1 key.
				instance.keyButtonA = ControlBase.GetButton(id, KeyCode.Joystick1Button14, KeyCode.Joystick2Button14, KeyCode.Joystick3Button14, KeyCode.Joystick4Button14);
				instance.keyButtonB = ControlBase.GetButton(id, KeyCode.Joystick1Button13, KeyCode.Joystick2Button13, KeyCode.Joystick3Button13, KeyCode.Joystick4Button13);
				instance.keyButtonX = ControlBase.GetButton(id, KeyCode.Joystick1Button15, KeyCode.Joystick2Button15, KeyCode.Joystick3Button15, KeyCode.Joystick4Button15);
				instance.keyButtonY = ControlBase.GetButton(id, KeyCode.Joystick1Button12, KeyCode.Joystick2Button12, KeyCode.Joystick3Button12, KeyCode.Joystick4Button12);
				instance.keyButtonLeft = ControlBase.GetButton(id, KeyCode.Joystick1Button8, KeyCode.Joystick2Button8, KeyCode.Joystick3Button8, KeyCode.Joystick4Button8);
				instance.keyButtonRight = ControlBase.GetButton(id, KeyCode.Joystick1Button9, KeyCode.Joystick2Button9, KeyCode.Joystick3Button9, KeyCode.Joystick4Button9);
				// The D-pad is bound to buttons instead of axis names, so dirPadHorizontal and
				// dirPadVertical have no effect on this control's D-pad.
				instance.keyDPadLeft = ControlBase.GetButton(id, KeyCode.Joystick1Button7, KeyCode.Joystick2Button7, KeyCode.Joystick3Button7, KeyCode.Joystick4Button7);
				instance.keyDPadRight = ControlBase.GetButton(id, KeyCode.Joystick1Button5, KeyCode.Joystick2Button5, KeyCode.Joystick3Button5, KeyCode.Joystick4Button5);
				instance.keyDPadUp = ControlBase.GetButton(id, KeyCode.Joystick1Button4, KeyCode.Joystick2Button4, KeyCode.Joystick3Button4, KeyCode.Joystick4Button4);
				instance.keyDPadDown = ControlBase.GetButton(id, KeyCode.Joystick1Button6, KeyCode.Joystick2Button6, KeyCode.Joystick3Button6, KeyCode.Joystick4Button6);
				// 軸認識
				instance.nameTriggerLeft = ControlBase.GetAxis(id, 10);
				instance.nameTriggerRight = ControlBase.GetAxis(id, 11);
				// The left stick uses the X and Y axes together with the direction factors. The
				// right stick uses axes 2 and 3 without them.
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 2);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 3);

				return instance;
			}

			// 構築
			public static ControlIOS MakeControl(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Every name takes the same path, and name is only stored, never inspected.
				return MakeMFI(name, id, dirSH, dirSV, dirPH, dirPV);
			}
			//--------------------------------------------------------
			KeyCode keyButtonA, keyButtonB, keyButtonX, keyButtonY, keyButtonLeft, keyButtonRight;
			/// <summary>
			/// Each override reads the key code chosen in MakeMFI: GetKey while held, GetKeyDown in
			/// the frame pressed, GetKeyUp in the frame released.
			/// </summary>
			public override bool isButtonA { get { return Input.GetKey(keyButtonA); } }
			public override bool isButtonPressA { get { return Input.GetKeyDown(keyButtonA); } }
			public override bool isButtonUpA { get { return Input.GetKeyUp(keyButtonA); } }
			public override bool isButtonB { get { return Input.GetKey(keyButtonB); } }
			public override bool isButtonPressB { get { return Input.GetKeyDown(keyButtonB); } }
			public override bool isButtonUpB { get { return Input.GetKeyUp(keyButtonB); } }
			public override bool isButtonX { get { return Input.GetKey(keyButtonX); } }
			public override bool isButtonPressX { get { return Input.GetKeyDown(keyButtonX); } }
			public override bool isButtonUpX { get { return Input.GetKeyUp(keyButtonX); } }
			public override bool isButtonY { get { return Input.GetKey(keyButtonY); } }
			public override bool isButtonPressY { get { return Input.GetKeyDown(keyButtonY); } }
			public override bool isButtonUpY { get { return Input.GetKeyUp(keyButtonY); } }
			public override bool isButtonLeft { get { return Input.GetKey(keyButtonLeft); } }
			public override bool isButtonPressLeft { get { return Input.GetKeyDown(keyButtonLeft); } }
			public override bool isButtonUpLeft { get { return Input.GetKeyUp(keyButtonLeft); } }
			public override bool isButtonRight { get { return Input.GetKey(keyButtonRight); } }
			public override bool isButtonPressRight { get { return Input.GetKeyDown(keyButtonRight); } }
			public override bool isButtonUpRight { get { return Input.GetKeyUp(keyButtonRight); } }

			KeyCode keyDPadLeft, keyDPadRight, keyDPadUp, keyDPadDown;
			/// <summary>
			/// Each direction is a separate key, so unlike the base axis test, opposite directions
			/// can both report true when both keys are down.
			/// </summary>
			public override bool isDPadLeft { get { return Input.GetKey(keyDPadLeft); } }
			public override bool isDPadRight { get { return Input.GetKey(keyDPadRight); } }
			public override bool isDPadUp { get { return Input.GetKey(keyDPadUp); } }
			public override bool isDPadDown { get { return Input.GetKey(keyDPadDown); } }
		}
	}
}
