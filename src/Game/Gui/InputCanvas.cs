/*
 * Binds a canvas of seven key-binding widgets to a PropertyControl. The constructor finds the
 * widgets by child name and registers itself on each. Read copies stored bindings into the widgets
 * and remembers the control, and RewriteValues and SaveToProperty copy edited widget text back and
 * persist it. Read must run first, because the other two return at once while no control is
 * remembered. Joystick controls exchange only the fire, jump and throw widgets, and every other
 * type exchanges all seven.
 */
using UnityEngine;
using UnityEngine.UI;
using Calretro.Game.Singleton;
using Calretro.Game.Inputs;

namespace Calretro.Game.Gui
{
    public class InputCanvas
	{
		private static readonly string INPUT_UP = "Input_UP";
		private static readonly string INPUT_DOWN = "Input_DOWN";
		private static readonly string INPUT_LEFT = "Input_LEFT";
		private static readonly string INPUT_RIGHT = "Input_RIGHT";
		private static readonly string INPUT_SHOOT = "Input_SHOOT";
		private static readonly string INPUT_JUMP = "Input_JUMP";
		private static readonly string INPUT_THROW = "Input_THROW";

		public GameObject canvas;
		public UIInputBase up;
		public UIInputBase down;
		public UIInputBase left;
		public UIInputBase right;
		public UIInputBase shoot;
		public UIInputBase jump;
		public UIInputBase throwGun;

		public PropertyControl pControl;

		public InputCanvas(Transform c)
		{
			canvas = c.gameObject;


            // When a direction child is absent, Find yields null and the chained GetComponent
            // throws. The catch turns that into a null field, so the four direction widgets are
            // optional.
            try
			{
				up = c.Find(INPUT_UP).GetComponent<UIInputBase>();
			}
			catch (System.NullReferenceException)
			{
				up = null;
			}
			

			try
			{
				down = c.Find(INPUT_DOWN).GetComponent<UIInputBase>();
			}
			catch (System.NullReferenceException)
			{
				down = null;
			}

			try
			{
				left = c.Find(INPUT_LEFT).GetComponent<UIInputBase>();
			}
			catch (System.NullReferenceException)
			{
				left = null;
			}

			try
			{
				right = c.Find(INPUT_RIGHT).GetComponent<UIInputBase>();
			}
			catch (System.NullReferenceException)
			{
				right = null;
			}

			// These three lookups have no catch, so a missing shoot, jump or throw child lets the
			// exception leave the constructor.
			shoot = c.Find(INPUT_SHOOT).GetComponent<UIInputBase>();
			jump = c.Find(INPUT_JUMP).GetComponent<UIInputBase>();
			throwGun = c.Find(INPUT_THROW).GetComponent<UIInputBase>();

			
			if (up != null) up.Canvas = this;
			if (down != null) down.Canvas = this;
			if (left != null) left.Canvas = this;
			if (right != null) right.Canvas = this;
			if (shoot != null) shoot.Canvas = this;
			if (jump != null) jump.Canvas = this;
			if (throwGun != null) throwGun.Canvas = this;


			
		}

		public void Read(PropertyControl pControl)
		{
			// A null argument returns before the assignment at the end, so the previously
			// remembered control stays in use.
			if (pControl == null) return;

			switch (pControl.Type)
			{
				
				case PropertyControl.ControlType.joy:
					shoot.StringTxt = pControl.JoyFire;
					jump.StringTxt = pControl.JoyJump;
					throwGun.StringTxt = pControl.JoyThrow;
					break;
					
				default:
					up.Txt = pControl.KeyUp;
					down.Txt = pControl.KeyDown;
					left.Txt = pControl.KeyLeft;
					right.Txt = pControl.KeyRight;
					shoot.Txt = pControl.KeyFire;
					jump.Txt = pControl.KeyJump;
					throwGun.Txt = pControl.KeyThrow;
					break;
			}

			this.pControl = pControl;
		}

		public void RewriteValues()
		{
			if (pControl == null) return;

			switch (pControl.Type)
			{

				case PropertyControl.ControlType.joy:
					pControl.JoyFire = shoot.StringTxt;
					pControl.JoyJump = jump.StringTxt;
					pControl.JoyThrow = throwGun.StringTxt;
					// The fields are written first and then passed to SetKeyJoy, so both the
					// fields and the per-key bindings end up holding the widget text.
					pControl.SetKeyJoy(PropertyKey.KeyType.fire, pControl.JoyFire);
					pControl.SetKeyJoy(PropertyKey.KeyType.jump, pControl.JoyJump);
					pControl.SetKeyJoy(PropertyKey.KeyType.gunThrow, pControl.JoyThrow);
					break;
					
				default:
					pControl.KeyUp = up.Txt;
					pControl.KeyDown = down.Txt;
					pControl.KeyLeft = left.Txt;
					pControl.KeyRight = right.Txt;
					pControl.KeyFire = shoot.Txt;
					pControl.KeyJump = jump.Txt;
					pControl.KeyThrow = throwGun.Txt;
					
					pControl.SetKeyKeyboard(PropertyKey.KeyType.up, pControl.KeyUp);
					pControl.SetKeyKeyboard(PropertyKey.KeyType.down, pControl.KeyDown);
					pControl.SetKeyKeyboard(PropertyKey.KeyType.left, pControl.KeyLeft);
					pControl.SetKeyKeyboard(PropertyKey.KeyType.right, pControl.KeyRight);
					pControl.SetKeyKeyboard(PropertyKey.KeyType.fire, pControl.KeyFire);
					pControl.SetKeyKeyboard(PropertyKey.KeyType.jump, pControl.KeyJump);
					pControl.SetKeyKeyboard(PropertyKey.KeyType.gunThrow, pControl.KeyThrow);
					break;
			}
		}

		public void SaveToProperty()
		{
			if (pControl == null) return;

			// Widget text is copied into the control before InputControl saves, so edits not yet
			// written back are included in what is persisted.
			RewriteValues();

            InputControl.instance.SaveProperty();
        }

	}
}
