/*
 * Base for effect triggers: a subclass's SearchUnit runs every LateUpdate, decides whether
 * something is present and sets Switch and isInside. A change of Switch flips the optional
 * "on"/"off" child objects and applies every entry in actives, either at once or, when switching
 * on, after that entry's delay. With isSwitcher, an empty trigger starts ActivateSwitcher, which
 * waits until isInside has stayed false for switchTime and then sets Switch back to false. Without
 * it, nothing in these classes ever sets Switch to false, so it stays on once set.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Calretro.Game.Fx
{
	public abstract class FxTriggerBase : MonoBehaviour
	{
		public enum ActionType
		{
			turnOn,
			turnOff
		}

		public enum ComponentType
		{
			Script,
			GameObject,
			Animation,
			Audio
		}

		[Serializable]
		public class ActionObject
		{
			public FxTriggerBase.ComponentType component;
			public FxTriggerBase.ActionType action;
			public GameObject target;
			public float turnAfterTime;
		}

		/// <summary>
		/// Poll interval of ActivateSwitcher, in seconds.
		/// </summary>
		public static readonly float UPDATE_WAIT_TIME = 0.1f;

		[Tooltip("switch is toggle entering the trigger - when we go out then switch to contrary")]
		public bool isSwitcher;

		[Tooltip("when we out then switch after time")]
		public float switchTime = 0.2f;

		[Tooltip("units to switch object")]
		public FxTriggerBase.ActionObject[] actives;

		private GameObject spriteOn;

		private GameObject spriteOff;

		private bool _switch;

		protected bool isInside;

		/// <summary>
		/// The setter does nothing when the value is unchanged, so subclasses can assign true every
		/// frame without reapplying the actions.
		/// </summary>
		protected bool Switch
		{
			get
			{
				return this._switch;
			}
			set
			{
				if (value == this._switch)
				{
					return;
				}
				this._switch = value;
				this.SpritesView = value;
				bool turnOn = false;
				foreach (FxTriggerBase.ActionObject actionObject in this.actives)
				{
					turnOn = (actionObject.action == FxTriggerBase.ActionType.turnOn);
					// Switching off inverts each entry: a turnOff entry turns its target on when
					// the switch goes false, and a turnOn entry turns it off.
					turnOn = (value ? turnOn : !turnOn);
					switch (actionObject.component)
					{
					case FxTriggerBase.ComponentType.Script:
						// Delays apply only when switching on, and switching off always acts at
						// once; a started delay coroutine is not stopped by a later switch-off, so
						// it can still fire afterwards.
						if (value && actionObject.turnAfterTime > 0f)
						{
							base.StartCoroutine(this.SwichDelayComponent(actionObject.target.GetComponent<MonoBehaviour>(), actionObject.turnAfterTime, turnOn));
						}
						else
						{
							actionObject.target.GetComponent<MonoBehaviour>().enabled = turnOn;
						}
						break;
					case FxTriggerBase.ComponentType.GameObject:
						if (value && actionObject.turnAfterTime > 0f)
						{
							base.StartCoroutine(this.SwichDelayGameObject(actionObject.target, actionObject.turnAfterTime, turnOn));
						}
						else
						{
							actionObject.target.SetActive(turnOn);
						}
						break;
					case FxTriggerBase.ComponentType.Animation:
						if (value && actionObject.turnAfterTime > 0f)
						{
							base.StartCoroutine(this.SwichDelayAnimation(actionObject.target.GetComponent<Animation>(), actionObject.turnAfterTime, turnOn));
						}
						else if (turnOn)
						{
							actionObject.target.GetComponent<Animation>().Play();
						}
						else
						{
							actionObject.target.GetComponent<Animation>().Stop();
						}
						break;
					case FxTriggerBase.ComponentType.Audio:
						if (value && actionObject.turnAfterTime > 0f)
						{
							base.StartCoroutine(this.SwichDelayAudio(actionObject.target.GetComponent<AudioSource>(), actionObject.turnAfterTime, turnOn));
						}
						else if (turnOn)
						{
							actionObject.target.GetComponent<AudioSource>().Play();
						}
						else
						{
							actionObject.target.GetComponent<AudioSource>().Stop();
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Write-only; a missing "on" or "off" child is skipped.
		/// </summary>
		protected bool SpritesView
		{
			set
			{
				if (this.spriteOn != null)
				{
					this.spriteOn.SetActive(value);
				}
				if (this.spriteOff != null)
				{
					this.spriteOff.SetActive(!value);
				}
			}
		}

		public void Start()
		{
			// Children named exactly "on" and "off" are optional visuals for the two states.
			Transform on = base.transform.Find("on");
			Transform off = base.transform.Find("off");
			this.spriteOn = ((on != null) ? on.gameObject : null);
			this.spriteOff = ((off != null) ? off.gameObject : null);
			// Start shows the off state; _switch starts false, so the first assignment of true
			// runs the full setter.
			this.SpritesView = false;
		}

		public void LateUpdate()
		{
			this.SearchUnit();
		}

		protected IEnumerator SwichDelayComponent(MonoBehaviour component, float time, bool action)
		{
			yield return new WaitForSeconds(time);
			component.enabled = action;
		}

		protected IEnumerator SwichDelayGameObject(GameObject gameObject, float time, bool action)
		{
			yield return new WaitForSeconds(time);
			gameObject.SetActive(action);
		}

		protected IEnumerator SwichDelayAnimation(Animation anim, float time, bool action)
		{
			yield return new WaitForSeconds(time);
			if (action)
			{
				anim.Play();
			}
			else
			{
				anim.Stop();
			}
		}

		protected IEnumerator SwichDelayAudio(AudioSource audio, float time, bool action)
		{
			yield return new WaitForSeconds(time);
			if (action)
			{
				audio.Play();
			}
			else
			{
				audio.Stop();
			}
		}

		protected IEnumerator ActivateSwitcher()
		{
			// The deadline restarts whenever isInside is true, and the loop exits only once it has
			// passed. For example, with switchTime 0.2 and polls every 0.1 s, the switch turns off
			// at the first poll after 0.2 s, about 0.3 s after leaving.
			float endSwitchTime = Time.time + this.switchTime;
			while (true)
			{
				if (this.isInside)
				{
					endSwitchTime = Time.time + this.switchTime;
				}
				else if (Time.time > endSwitchTime)
				{
					break;
				}
				yield return new WaitForSeconds(FxTriggerBase.UPDATE_WAIT_TIME);
			}
			this.Switch = false;
		}

		/// <summary>
		/// Called every LateUpdate. When something is found, implementations set Switch and
		/// isInside; otherwise they clear isInside and, for a switcher that is on, start
		/// ActivateSwitcher.
		/// </summary>
		protected abstract void SearchUnit();
	}
}
