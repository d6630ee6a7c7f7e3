/*
 * Chooses Input Manager bindings for a control by matching its reported name against a few
 * constants. MakeControl sends a name matching any of the three named constants to MakeXbox.
 * Otherwise it checks CONTROL_STEEL_NAME_FREE for MakeSteel and falls back to MakeDefault. Each
 * factory calls the base Make and fills only the binding-name fields, so all reading is done by
 * the base getters with the stored direction factors.
 */
using UnityEngine;

namespace Calretro.Game.ControlPad
{
	namespace Pads
	{
		public class ControlXbox : ControlBase
		{
			//--------------------------------------------------------
			/* ポート	軸
				Aボタン	ゲームパッドボタン0	Aボタン	joystick button 0
				Bボタン	ゲームパッドボタン1	Bボタン	joystick button 1
				Xボタン	ゲームパッドボタン2	Xボタン	joystick button 2
				Yボタン	ゲームパッドボタン3	Yボタン	joystick button 3
				L1	ゲームパッドボタン4	L1	joystick button 4
				R1	ゲームパッドボタン5	R1	joystick button 5
				右トリガー	第3軸	左右トリガー	joystick axis 4
				Select	ゲームパッドボタン8	ゲームパッドボタン4	joystick button 6
				Start	ゲームパッドボタン9	ゲームパッドボタン6	joystick button 7
				アップ/ダウン	第6軸	スティック（垂直）	joystick axis 6
				L/R	第5軸	スティック（水平）	joystick axis 5
				第4軸	右スティック（垂直）	第5軸	joystick axis 4
				第5軸	右スティック（水平）	第4軸	joystick axis 3
				L2	第9軸	－	 
				R2	第10軸	－	
				*/
			public static readonly string CONTROL_XBOX_NAME_LOGITECH_F710 = "Controller (Wireless Gamepad F710)";
			public static readonly string CONTROL_XBOX_NAME_XEOX = "XEOX Gamepad SL-6556-BK";
			public static readonly string CONTROL_XBOX_NAME_AFTERGLOW = "Afterglow Gamepad for Xbox 360";
			/// <summary>
			/// This constant is matched as a case-sensitive substring, so any name containing it
			/// selects MakeSteel, provided none of the three constants above matched first.
			/// </summary>
			public static readonly string CONTROL_STEEL_NAME_FREE = "GamePad";
			//--------------------------------------------------------
			protected static ControlXbox MakeXbox(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// MakeXbox assigns the same numbers as MakeDefault, so a matched name and an
				// unmatched one end up with equal bindings. Back is on button 6 and Start on 7,
				// whereas ControlLinux.MakeDefault puts Back on 8.
				ControlXbox instance = ControlBase.Make<ControlXbox>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 2);
				instance.nameButtonY = ControlBase.GetButtonName(id, 3);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 4);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 5);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 7);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 6);

				instance.nameTriggerLeft = ControlBase.GetAxis(id, 9);//9
				instance.nameTriggerRight = ControlBase.GetAxis(id, 10);
				instance.nameDPadHorizontal = ControlBase.GetAxis(id, 6);
				instance.nameDPadVertical = ControlBase.GetAxis(id, 7);
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 4);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 5);

				return instance;
			}

			protected static ControlXbox MakeSteel(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Differs from MakeDefault in the shoulders on 6 and 7, Start and Back on 11 and
				// 12, the D-pad on axes 4 and 5 and the right stick on axes 2 and 3. Unlike
				// ControlLinux.MakeSteel, X and Y stay on 2 and 3.
				ControlXbox instance = ControlBase.Make<ControlXbox>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 2);
				instance.nameButtonY = ControlBase.GetButtonName(id, 3);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 6);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 7);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 11);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 12);

				instance.nameTriggerLeft = ControlBase.GetAxis(id, 9);//9
				instance.nameTriggerRight = ControlBase.GetAxis(id, 10);
				instance.nameDPadHorizontal = ControlBase.GetAxis(id, 4);
				instance.nameDPadVertical = ControlBase.GetAxis(id, 5);
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 2);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 3);

				return instance;
			}

			protected static ControlXbox MakeDefault(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// The base getters read the triggers on axes 9 and 10 raw. They read the D-pad on
				// axes 6 and 7 by its sign after dirPadHorizontal and dirPadVertical.
				ControlXbox instance = ControlBase.Make<ControlXbox>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 2);
				instance.nameButtonY = ControlBase.GetButtonName(id, 3);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 4);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 5);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 7);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 6);

				instance.nameTriggerLeft = ControlBase.GetAxis(id, 9);//9
				instance.nameTriggerRight = ControlBase.GetAxis(id, 10);
				instance.nameDPadHorizontal = ControlBase.GetAxis(id, 6);
				instance.nameDPadVertical = ControlBase.GetAxis(id, 7);
				instance.nameStickLeftHorizontal = ControlBase.GetXAxis(id);
				instance.nameStickLeftVertical = ControlBase.GetYAxis(id);
				instance.nameStickRightHorizontal = ControlBase.GetAxis(id, 4);
				instance.nameStickRightVertical = ControlBase.GetAxis(id, 5);


				return instance;
			}

			// 構築//x360ce.exeでエミュレートする
			public static ControlXbox MakeControl(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// The named constants are checked before the steel constant, so a name containing
				// both gets MakeXbox. A null name throws on the first Contains.
				if (name.Contains(CONTROL_XBOX_NAME_LOGITECH_F710)
				|| name.Contains(CONTROL_XBOX_NAME_XEOX)
				|| name.Contains(CONTROL_XBOX_NAME_AFTERGLOW))
				{
					return MakeXbox(name, id, dirSH, dirSV, dirPH, dirPV);
				}
				if (name.Contains(CONTROL_STEEL_NAME_FREE))
				{
					return MakeSteel(name, id, dirSH, dirSV, dirPH, dirPV);
				}
				return MakeDefault(name, id, dirSH, dirSV, dirPH, dirPV);
			}
			//--------------------------------------------------------
		}
	}
}
