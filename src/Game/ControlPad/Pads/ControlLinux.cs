/*
 * Picks Input Manager button and axis numbers for a control from its reported name. MakeControl
 * sends any name containing CONTROL_STEEL_NAME_FREE to MakeSteel and every other name to
 * MakeDefault. Both factories start from the base Make and only fill the binding-name fields, so
 * all reads go through the base getters.
 */
using UnityEngine;

namespace Calretro.Game.ControlPad
{
	namespace Pads
	{
		public class ControlLinux : ControlBase
		{
			//--------------------------------------------------------
			public static readonly string CONTROL_STEEL_NAME_FREE = "Zeemote: SteelSeries FREE";

			protected static ControlLinux MakeSteel(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// This layout skips number 2 for the face buttons (A 0, B 1, X 3, Y 4). It puts
				// the shoulders on 6 and 7, Start and Back on 11 and 12, the D-pad on axes 4 and 5
				// and the right stick on axes 2 and 3.
				ControlLinux instance = ControlBase.Make<ControlLinux>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 3);
				instance.nameButtonY = ControlBase.GetButtonName(id, 4);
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

			protected static ControlLinux MakeDefault(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Same roles as MakeSteel, but with consecutive buttons 0 to 5, Start and Back on
				// 7 and 8, the D-pad on axes 6 and 7 and the right stick on axes 4 and 5. The
				// triggers stay on 9 and 10.
				ControlLinux instance = ControlBase.Make<ControlLinux>(name, id, dirSH, dirSV, dirPH, dirPV);
				// ボタン認識
				instance.nameButtonA = ControlBase.GetButtonName(id, 0);
				instance.nameButtonB = ControlBase.GetButtonName(id, 1);
				instance.nameButtonX = ControlBase.GetButtonName(id, 2);
				instance.nameButtonY = ControlBase.GetButtonName(id, 3);
				instance.nameButtonLeft = ControlBase.GetButtonName(id, 4);
				instance.nameButtonRight = ControlBase.GetButtonName(id, 5);
				instance.nameButtonStart = ControlBase.GetButtonName(id, 7);
				instance.nameButtonBack = ControlBase.GetButtonName(id, 8);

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

			// 構築
			public static ControlLinux MakeControl(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV)
			{
				// Contains is an ordinal substring test, so a longer device name that includes the
				// constant still matches. A null name throws NullReferenceException here.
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
