/*
 * Wraps one game controller behind a common set of button, trigger, D-pad and stick properties
 * that are read live from Unity's Input class on every access, so nothing is cached between
 * frames. A subclass factory first calls Make, which stores name, id and the four direction
 * factors. It then fills the protected binding-name fields with Input Manager names built by
 * GetButtonName, GetAxis, GetXAxis and GetYAxis. A subclass changes how a control is read by
 * overriding its virtual property.
 */
using UnityEngine;

namespace Calretro.Game.ControlPad
{
	namespace Pads
	{
		public abstract class ControlBase
		{
			/// <summary>
			/// Stick readings whose absolute value is below this are reported as 0. The test runs
			/// after the direction factor is applied, and triggers and D-pad axes skip it.
			/// </summary>
			public static readonly float DEAD_ZONE_RAW = 0.35f;

			#region パラメータとデフォルト
			//--------------------------------------------------------
			protected string nameButtonA;
			/// <summary>
			/// Like nameButtonA, these fields hold Input Manager names. They start null and are
			/// assigned by a subclass factory after Make. The getters pass them straight to Input,
			/// so a field a layout never assigns is still passed as it stands.
			/// </summary>
			protected string nameButtonB;
			protected string nameButtonX;
			protected string nameButtonY;
			protected string nameButtonLeft;
			protected string nameButtonRight;
			protected string nameButtonBack;
			protected string nameButtonStart;
			protected string nameTriggerLeft;
			protected string nameTriggerRight;
			protected string nameDPadVertical;
			protected string nameDPadHorizontal;
			protected string nameStickLeftHorizontal;
			protected string nameStickLeftVertical;
			protected string nameStickRightHorizontal;
			protected string nameStickRightVertical;

			// スティック・パッドの向き補正用
			protected float dirStickHorizontal = 1f;
			/// <summary>
			/// Direction factors default to 1 and are overwritten by Make. The left-stick and D-pad
			/// getters multiply the raw axis by them, so -1 flips an axis: a raw D-pad horizontal
			/// of 1 with dirPadHorizontal -1 gives -1 and reads as left. The right-stick getters
			/// ignore them.
			/// </summary>
			protected float dirStickVertical = 1f;
			protected float dirPadHorizontal = 1f;
			protected float dirPadVertical = 1f;

			/// <summary>
			/// Only Make sets name and id, through the protected setters, and Compare uses both.
			/// The id also supplies the joystick number in every binding name built from it.
			/// </summary>
			public virtual string name { get; protected set; }
			public virtual int id { get; protected set; }
			//--------------------------------------------------------
			#endregion

			#region ボタンユーティリティ
			//--------------------------------------------------------
			public static KeyCode GetButton(int id, KeyCode button1, KeyCode button2, KeyCode button3, KeyCode button4)
			{
				// Maps a joystick id of 1 to 4 onto the matching key code, so id 3 returns
				// button3. Any other id, such as 0 or 5, falls back to button1.
				switch (id)
				{
					case 1: return button1;
					case 2: return button2;
					case 3: return button3;
					case 4: return button4;
					default: return button1;
				}
			}
			//--------------------------------------------------------

			#region インタフェース
			//--------------------------------------------------------
			public virtual bool isButtonA { get { return Input.GetButton(nameButtonA); } }
			/// <summary>
			/// Held-state getters are true on every frame the named button is down.
			/// </summary>
			public virtual bool isButtonB { get { return Input.GetButton(nameButtonB); } }
			public virtual bool isButtonX { get { return Input.GetButton(nameButtonX); } }
			public virtual bool isButtonY { get { return Input.GetButton(nameButtonY); } }
			public virtual bool isButtonLeft { get { return Input.GetButton(nameButtonLeft); } }
			public virtual bool isButtonRight { get { return Input.GetButton(nameButtonRight); } }
			public virtual bool isButtonBack { get { return Input.GetButton(nameButtonBack); } }
			public virtual bool isButtonStart { get { return Input.GetButton(nameButtonStart); } }

			/// <summary>
			/// Press getters use GetButtonDown, which is true only in the frame the button goes
			/// down.
			/// </summary>
			public virtual bool isButtonPressA { get { return Input.GetButtonDown(nameButtonA); } }
			public virtual bool isButtonPressB { get { return Input.GetButtonDown(nameButtonB); } }
			public virtual bool isButtonPressX { get { return Input.GetButtonDown(nameButtonX); } }
			public virtual bool isButtonPressY { get { return Input.GetButtonDown(nameButtonY); } }
			public virtual bool isButtonPressLeft { get { return Input.GetButtonDown(nameButtonLeft); } }
			public virtual bool isButtonPressRight { get { return Input.GetButtonDown(nameButtonRight); } }
			public virtual bool isButtonPressBack { get { return Input.GetButtonDown(nameButtonBack); } }
			public virtual bool isButtonPressStart { get { return Input.GetButtonDown(nameButtonStart); } }



			/// <summary>
			/// Release getters use GetButtonUp, which is true only in the frame the button is let
			/// go.
			/// </summary>
			public virtual bool isButtonUpA { get { return Input.GetButtonUp(nameButtonA); } }
			public virtual bool isButtonUpB { get { return Input.GetButtonUp(nameButtonB); } }
			public virtual bool isButtonUpX { get { return Input.GetButtonUp(nameButtonX); } }
			public virtual bool isButtonUpY { get { return Input.GetButtonUp(nameButtonY); } }
			public virtual bool isButtonUpLeft { get { return Input.GetButtonUp(nameButtonLeft); } }
			public virtual bool isButtonUpRight { get { return Input.GetButtonUp(nameButtonRight); } }
			public virtual bool isButtonUpBack { get { return Input.GetButtonUp(nameButtonBack); } }
			public virtual bool isButtonUpStart { get { return Input.GetButtonUp(nameButtonStart); } }

			/// <summary>
			/// Triggers return the raw axis value, with no dead zone and no direction factor.
			/// </summary>
			public virtual float triggerLeft { get { return Input.GetAxis(nameTriggerLeft); } }
			public virtual float triggerRight { get { return Input.GetAxis(nameTriggerRight); } }
			/// <summary>
			/// Each D-pad direction is the sign of the axis after the direction factor. An axis at
			/// exactly 0 reports no direction, and opposite directions can never both be true.
			/// </summary>
			public virtual bool isDPadLeft { get { return Input.GetAxis(nameDPadHorizontal) * dirPadHorizontal < 0; } }
			public virtual bool isDPadRight { get { return Input.GetAxis(nameDPadHorizontal) * dirPadHorizontal > 0; } }
			public virtual bool isDPadUp { get { return Input.GetAxis(nameDPadVertical) * dirPadVertical > 0; } }
			public virtual bool isDPadDown { get { return Input.GetAxis(nameDPadVertical) * dirPadVertical < 0; } }
			public virtual float stickLeftHorizontal
			{
				get
				{
					// Example: a raw 0.2 becomes 0 because it is under DEAD_ZONE_RAW, while a raw
					// -0.5 with dirStickHorizontal 1 passes through as -0.5.
					float raw = Input.GetAxis(nameStickLeftHorizontal) * dirStickHorizontal;
					return Mathf.Abs(raw) < DEAD_ZONE_RAW ? 0 : raw;
				}
			}
			public virtual float stickLeftVertical
			{
				get
				{
					// The vertical value is negated after the dead-zone test, so a raw 0.5 with
					// factor 1 returns -0.5.
					float raw = Input.GetAxis(nameStickLeftVertical) * dirStickVertical;
					return Mathf.Abs(raw) < DEAD_ZONE_RAW ? 0 : -raw;
				}
			}
			public virtual float stickRightHorizontal
			{
				get
				{
					// The right stick reads its axis without any direction factor. It then applies
					// the same dead zone as the left stick and, for vertical, the same negation.
					float raw = Input.GetAxis(nameStickRightHorizontal);
					return Mathf.Abs(raw) < DEAD_ZONE_RAW ? 0 : raw;
				}
			}
			public virtual float stickRightVertical
			{
				get
				{
					float raw = Input.GetAxis(nameStickRightVertical);
					return Mathf.Abs(raw) < DEAD_ZONE_RAW ? 0 : -raw;
				}

			}
			public virtual bool isFoldout { get; set; }

			//--------------------------------------------------------
			#endregion
			//--------------------------------------------------------
			#endregion

			#region ファクトリ
			//--------------------------------------------------------
			public static string GetButtonName(int id, int buttonNumber)
			{
				// Builds an Input Manager name from the joystick id and a number: id 2 and button
				// 14 give "2 button 14". Input can only find these names if the project's Input
				// Manager defines them.
				return string.Format("{0} button {1}", id, buttonNumber);
			}
			public static string GetAxis(int id, int thNumber)
			{
				// Example: id 1 and 9 give "1 9th axis". The suffix is always "th", including for
				// 2 and 3.
				return string.Format("{0} {1}th axis", id, thNumber);
			}
			public static string GetXAxis(int id)
			{
				return string.Format("{0} X axis", id);
			}
			public static string GetYAxis(int id)
			{
				return string.Format("{0} Y axis", id);
			}

			public bool Compare(ControlBase val)
			{
				// Two controls match when both name and id are equal. A null argument returns
				// false instead of throwing.
				if (val == null) return false;
				if (this.name == val.name && this.id == val.id)
				{
					return true;
				}
				return false;
			}
			//--------------------------------------------------------
			protected static T Make<T>(string name, int id, float dirSH, float dirSV, float dirPH, float dirPV) where T : ControlBase, new()
			{
				// The new() constraint allows this parameterless construction. The instance
				// returned has no binding names yet, so every caller fills them before use.
				T instance = new T();
				instance.name = name;
				instance.id = id;
				instance.dirStickHorizontal = dirSH;
				instance.dirStickVertical = dirSV;
				instance.dirPadHorizontal = dirPH;
				instance.dirPadVertical = dirPV;
				return instance;
			}
			//--------------------------------------------------------
			#endregion
		}
	}
}
