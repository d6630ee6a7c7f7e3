/*
 * Chooses bindings for a control from its reported name. It adds a third layout whose triggers and
 * D-pad are digital buttons. MakeControl tries the CONTROL_STEEL_NAME_FREE match first, then the
 * four CONTROL_NAME_PS3 constants, and otherwise falls back to MakeDefault. Only MakePS3 sets
 * joyType to ps3 and fills the four private D-pad button names. The trigger and D-pad overrides
 * check joyType on each read and otherwise defer to the base getters.
 */
using UnityEngine;

namespace Calretro.Game.ControlPad
{
	namespace Pads
	{
		public class ControlMac : ControlBase
		{
			//--------------------------------------------------------
			///// Sony PLAYSTATION(R)3
			///// SHENGHIC 2009/0708ZXW-V1Inc. PLAYSTATION(R)3
			public static readonly string CONTROL_STEEL_NAME_FREE = "Unknown Zeemote: SteelSeries FREE";
			public static readonly string CONTROL_NAME_PS3_1 = "Sony PLAYSTATION(R)3";
			public static readonly string CONTROL_NAME_PS3_2 = "SHENGHIC 2009/0708ZXW-V1Inc. PLAYSTATION(R)3";
			public static readonly string CONTROL_NAME_PS3_3 = "SZMY-POWER CO.,LTD. GAMEPAD 3";
			public static readonly string CONTROL_NAME_PS3_4 = "Gasia Co.,Ltd PS(R) Gamepad";

			protected static ControlMac MakeSteel(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Uses the same button and axis numbers as ControlLinux.MakeSteel.
				ControlMac instance = ControlBase.Make<ControlMac>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 3);
				instance.nameButtonY = ControlBase.GetButtonName(id, 4);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 6);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 7);
				instance.nameTriggerLeft = ControlBase.GetAxis(id, 9);//9
				instance.nameTriggerRight = ControlBase.GetAxis(id, 10);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 11);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 12);

				instance.nameDPadHorizontal = ControlBase.GetAxis(id, 4);
				instance.nameDPadVertical = ControlBase.GetAxis(id, 5);
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 2);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 3);

				return instance;
			}


			protected static ControlMac MakePS3(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				ControlMac instance = ControlBase.Make<ControlMac>(name, id, dirSH, dirSV, dirPH, dirPV);

				// Without ps3, the overrides below would read the trigger names as axes and ignore
				// the D-pad button names.
				instance.joyType = JoyType.ps3;

				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 14);
				instance.nameButtonB = ControlBase.GetButtonName(id, 13);
				instance.nameButtonX = ControlBase.GetButtonName(id, 15);
				instance.nameButtonY = ControlBase.GetButtonName(id, 12);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 10);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 11);
				// The triggers here are button names, not axis names. The triggerLeft and
				// triggerRight overrides read them with GetButton and return 1 when the button is
				// held and 0 when it is not.
				instance.nameTriggerLeft = ControlBase.GetButtonName(id, 8);
				instance.nameTriggerRight = ControlBase.GetButtonName(id, 9);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 3);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 0);

				// These D-pad names live in private fields, while nameDPadHorizontal and
				// nameDPadVertical stay unset for this layout. Only the ps3 branches of the
				// overrides read these fields.
				instance.DPadLeft = ControlBase.GetButtonName(id, 7);
				instance.DPadRight = ControlBase.GetButtonName(id, 5);
				instance.DPadUp = ControlBase.GetButtonName(id, 4);
				instance.DPadDown = ControlBase.GetButtonName(id, 6);
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				// The right stick sits on axes 3 and 4 here, where the other layouts use 2 and 3
				// or 4 and 5.
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 3);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 4);

				return instance;
			}

			protected static ControlMac MakeDefault(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Uses the same button and axis numbers as ControlLinux.MakeDefault.
				ControlMac instance = ControlBase.Make<ControlMac>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 2);
				instance.nameButtonY = ControlBase.GetButtonName(id, 3);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 4);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 5);
				instance.nameTriggerLeft = ControlBase.GetAxis(id, 9);//9
				instance.nameTriggerRight = ControlBase.GetAxis(id, 10);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 7);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 8);

				instance.nameDPadHorizontal = ControlBase.GetAxis(id, 6);
				instance.nameDPadVertical = ControlBase.GetAxis(id, 7);
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 4);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 5);

				return instance;
			}

			// 構築
			public static ControlMac MakeControl(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Order settles overlaps: a name containing both the steel constant and a PS3
				// constant gets the steel layout. Each test is an ordinal substring match, and a
				// null name throws.
				if (name.Contains(CONTROL_STEEL_NAME_FREE))
				{
					return MakeSteel(name, id, dirSH, dirSV, dirPH, dirPV);
				}
				if (name.Contains(CONTROL_NAME_PS3_1)
				|| name.Contains(CONTROL_NAME_PS3_2)
				|| name.Contains(CONTROL_NAME_PS3_3)
					|| name.Contains(CONTROL_NAME_PS3_4))
				{
					return MakePS3(name, id, dirSH, dirSV, dirPH, dirPV);
				}
				return MakeDefault(name, id, dirSH, dirSV, dirPH, dirPV);
			}
			//--------------------------------------------------------


			#region PS3特殊
			//--------------------------------------------------------
			public enum JoyType
			{
				none,
				ps3,
			}
			private string DPadLeft;
			private string DPadRight;
			private string DPadUp;
			private string DPadDown;
			/// <summary>
			/// none is the enum's default value, so joyType stays none on every instance not built
			/// by MakePS3.
			/// </summary>
			private ControlMac.JoyType joyType;
			//--------------------------------------------------------

			/// トリガー
			public override float triggerLeft { get { return joyType == JoyType.ps3 ? (Input.GetButton(nameTriggerLeft) ? 1 : 0) : base.triggerLeft; } }
			/// トリガー
			public override float triggerRight { get { return joyType == JoyType.ps3 ? (Input.GetButton(nameTriggerRight) ? 1 : 0) : base.triggerRight; } }

			/// <summary>
			/// For ps3, each direction is its own button, so opposite directions are independent
			/// and the direction factors are not applied. For none, the base axis-sign test is
			/// used.
			/// </summary>
			public override bool isDPadLeft { get { return joyType == JoyType.ps3 ? Input.GetButton(DPadLeft) : base.isDPadLeft; } }
			public override bool isDPadRight { get { return joyType == JoyType.ps3 ? Input.GetButton(DPadRight) : base.isDPadRight; } }
			public override bool isDPadUp { get { return joyType == JoyType.ps3 ? Input.GetButton(DPadUp) : base.isDPadUp; } }
			public override bool isDPadDown { get { return joyType == JoyType.ps3 ? Input.GetButton(DPadDown) : base.isDPadDown; } }

			//--------------------------------------------------------
			#endregion
		}
	}
}
