/*
 * Exposes five on-screen virtual buttons as input queries and controls whether they are visible.
 * Start collects the buttons from the children of a "Controls" transform by their type. The
 * read-only properties then report each button's pressed state. The OnHide methods toggle either
 * each button's hide flag or the animator's "show" flag. Once a second, Update shows the panel
 * when the preference asks for it or no control pad is counted, and hides it otherwise.
 */
using UnityEngine;

using Calretro.Game.Singleton;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.ControlPad;

namespace Calretro.Game.Inputs.VControl
{
	public class VControl : SingleTemp<VControl>
	{
		private VButton buttonLeft;
		private VButton buttonRight;
		private VButton buttonFire;
		private VButton buttonJump;
		private VButton buttonThrow;
		private Transform controls;
		private RectTransform rControls;
		private Animator anim;


		public bool isShoot
		{
			get
			{
				return buttonFire.isPress;
			}
		}


		public bool isThrow
		{
			get
			{
				return buttonThrow.isPress;
			}
		}


		public bool isJump
		{
			get
			{
				return buttonJump.isPress;
			}
		}


		public bool isUp
		{
			get
			{
				return buttonFire.isPress;
			}
		}


		public bool isMove
		{
			get
			{
				return buttonLeft.isPress || buttonRight.isPress;
			}
		}


		/// <summary>
		/// Adds up the held directions: right alone gives (1,0,0), left alone gives (-1,0,0), and
		/// both together cancel to zero.
		/// </summary>
		public Vector3 horizontalDirection
		{
			get
			{
				Vector3 direct = Vector3.zero;
				if(buttonRight.isPress)
				{
					direct += Vector3.right;
				}
				if(buttonLeft.isPress)
				{
					direct += Vector3.left;
				}

				return direct;
			}
		}


		public bool isDown
		{
			get
			{
				return buttonThrow.isPress;
			}
		}


		public void OnHideOn()
		{
			buttonLeft.isHideButton = true;
			buttonRight.isHideButton = true;
			buttonFire.isHideButton = true;
			buttonJump.isHideButton = true;
			buttonThrow.isHideButton = true;
		}


		public void OnHideOff()
		{
			buttonLeft.isHideButton = false;
			buttonRight.isHideButton = false;
			buttonFire.isHideButton = false;
			buttonJump.isHideButton = false;
			buttonThrow.isHideButton = false;
		}


		/// <summary>
		/// The cached animator is set only in Start, so a call made before Start looks the
		/// component up directly.
		/// </summary>
		public void OnHideOn2()
		{
			if(anim != null)
			{
				anim.SetBool("show", false);
			}
			else
			{
				GetComponent<Animator>().SetBool("show", false);
			}
		}


		public void OnHideOff2()
		{
			if(anim != null)
			{
				anim.SetBool("show", true);
			}
			else
			{
				GetComponent<Animator>().SetBool("show", true);
			}
		}


		/// <summary>
		/// Shows the panel through both mechanisms at once: the animator flag and every button's
		/// hide flag.
		/// </summary>
		public void OnShowHard()
		{
			OnHideOff2();
			OnHideOff();
		}


		public void Start()
		{
			VButton dButton = null;

			controls = transform.Find("Controls");
			rControls = controls.GetComponent<RectTransform>();
			anim = GetComponent<Animator>();
			// Only direct children are scanned; if two children share a type, the later one
			// replaces the earlier.
			foreach(Transform child in controls)
			{
				dButton = child.GetComponent<VButton>();
				if(dButton != null)
				{
					switch(dButton.type)
					{
						case VButton.TypesButton.left:
							buttonLeft = dButton;
							break;
						case VButton.TypesButton.right:
							buttonRight = dButton;
							break;
						case VButton.TypesButton.fire:
							buttonFire = dButton;
							break;
						case VButton.TypesButton.jump:
							buttonJump = dButton;
							break;
						case VButton.TypesButton.throwGun:
							buttonThrow = dButton;
							break;
						default:
							break;
					}
				}
			}
		}


		/// <summary>
		/// Holds the earliest clock time for the next visibility check; it starts at zero, so the
		/// first check runs on the first frame where Time.time is above it.
		/// </summary>
		private float time;
		public void Update()
		{
			if(Time.time > time)
			{
				time = Time.time + 1f;
				// While the panel stays visible, every check clears the hide flags again, so an
				// OnHideOn call is undone within about a second.
				if((Preferency.instance != null && Preferency.instance.vcontrolAlwayShow) || ControlPadManager.instance.controllsCount < 1)
				{
					this.controls.gameObject.SetActive(true);
					this.OnHideOff();
				}
				else
				{
					this.controls.gameObject.SetActive(false);
				}
			}
		}
	}
}
