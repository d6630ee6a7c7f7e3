/*
 * Drives UI event-system navigation from a joypad control and a keyboard control, which Start
 * takes from the input singleton, plus the Escape and Return keys. Each frame Process sends an
 * update-selected event, then a move event if that one was unused, then submit and cancel if both
 * were unused. A direction reads as pressed only while it is held and unlocked. An accepted move
 * locks its direction, and the direction's getter clears the lock once it is released, so holding
 * a direction moves the selection once. Reading the direction properties therefore has side
 * effects. Submit and cancel also notify the optional MenuManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Calretro.Game.Singleton;

namespace Calretro.Game.Gui
{
	/// <summary>
	/// Keyboard input module.
	/// </summary>
	public class KeyboardInputMode : PointerInputModule
	{
		// Variables
		/// <summary>
		/// Allow module activation on mobile platform
		/// </summary>
		public bool allowActivationOnMobileDevice;

		public MenuManager menuManager;
		/// <summary>
		/// Sets the repeat delay as 1 / value seconds. At 10, nextAction lands 0.1 s after each
		/// processed move.
		/// </summary>
		public float inputActionsPerSecond = 10f;
		private float nextAction;
		Calretro.Game.Inputs.PropertyControl controlJoy;
		Calretro.Game.Inputs.PropertyControl controlKey;
		/// <summary>
		/// Set when a move in that direction is handled and cleared by the matching getter when the
		/// direction is released.
		/// </summary>
		bool _inputLeftLock;
		bool _inputRightLock;
		bool _inputUpLock;
		bool _inputDownLock;

		private Vector2 RawMoveVector
		{
			get
			{
				Vector2 move = Vector2.zero;
				// Left wins over Right and Up wins over Down, so each axis is always -1, 0 or 1.
				move.x = InputLeft ? -1f : InputRight ? 1f : 0f;
				move.y = InputUp ? 1f : InputDown ? -1f : 0f;
				return move;
			}
		}

		private bool InputCancel
		{ 
			get
			{ 
				return 
					Input.GetKeyDown(KeyCode.Escape) || (controlJoy && controlJoy.IsBackPressDown) || (controlKey && controlKey.IsBackPressDown); 
			}
		}

		private bool InputSubmit
		{
			get 
			{ 
				return
					Input.GetKeyDown(KeyCode.Return) || (controlJoy && controlJoy.IsJumpPressDown) || (controlKey && controlKey.IsJumpPressDown);
			}
		}

		private bool InputLeft
		{ 
			get
			{ 
				// Either control's horizontal axis below zero counts as pressed. While the lock is
				// set the press is hidden, and the first frame without a press clears the lock.
				bool pressed = (controlJoy && controlJoy.HorizontalDirection.x < 0) || (controlKey && controlKey.HorizontalDirection.x < 0);

				if(pressed)
				{
					return !_inputLeftLock;
				}
				else
				{
					_inputLeftLock = false;
					return false;
				}
			}
		}

		private bool InputRight
		{ 
			get
			{ 
				bool pressed = (controlJoy && controlJoy.HorizontalDirection.x > 0) || (controlKey && controlKey.HorizontalDirection.x > 0);
				
				if(pressed)
				{
					return !_inputRightLock;
				}
				else
				{
					_inputRightLock = false;
					return false;
				}
			}
		}

		private bool InputUp
		{
			get 
			{
				bool pressed = (controlJoy && controlJoy.IsUp) || (controlKey && controlKey.IsUp);

				if(pressed)
				{
					return !_inputUpLock;
				}
				else
				{
					_inputUpLock = false;
					return false;
				}
			}
		}

		private bool InputDown
		{ 
			get
			{
				bool pressed = (controlJoy && controlJoy.IsDown) || (controlKey && controlKey.IsDown);

				if(pressed)
				{
					return !_inputDownLock;
				}
				else
				{
					_inputDownLock = false;
					return false;
				}
			}
		}

		public override bool IsModuleSupported()
		{
			// The module is refused on mobile platforms unless allowActivationOnMobileDevice is
			// set.
			return allowActivationOnMobileDevice || !Application.isMobilePlatform;
		}

		public override bool ShouldActivateModule()
		{
			if(!base.ShouldActivateModule())
				return false;
			// Activates when any submit, cancel or unlocked direction is seen this frame.
			var shouldActivate = InputSubmit;
			shouldActivate |= InputCancel;
			shouldActivate |= InputLeft | InputRight;
			shouldActivate |= InputUp | InputDown;
			return shouldActivate;
		}

		public override void ActivateModule()
		{
			base.ActivateModule();
			
			// Restores the current selection, or the first-selected object if none. Clearing it
			// first makes the target receive a fresh select event.
			var toSelect = eventSystem.currentSelectedGameObject;
			if (toSelect == null)
				toSelect = eventSystem.firstSelectedGameObject;
			
			eventSystem.SetSelectedGameObject(null, GetBaseEventData());
			eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
		}

		public override void DeactivateModule()
		{
			base.DeactivateModule();
			ClearSelection();
		}

		public override void Process ()
		{
			// Each stage runs only if the previous one did not mark its event data used.
			bool usedEvent = SendUpdateEventToSelectedObject();
			if (!usedEvent)
				usedEvent |= SendMoveEventToSelectedObject();
			if (!usedEvent)
				SendSubmitEventToSelectedObject();
		}

		protected override void Start ()
		{
			base.Start();
			// The InputControl singleton must already exist when Start runs.
			controlJoy = SingleDontDestroy<Calretro.Game.Inputs.InputControl>.instance.joypad;
			controlKey = SingleDontDestroy<Calretro.Game.Inputs.InputControl>.instance.keyboardFirst;
		}

		/// <summary>
		/// Process submit keys.
		/// </summary>
		private bool SendSubmitEventToSelectedObject()
		{
			if(eventSystem.currentSelectedGameObject == null)
				return false;
			
			var data = GetBaseEventData();
			// The MenuManager is told about the button before the submit handler runs. Cancel
			// calls Back before the cancel handler. Both can fire in the same frame.
			if(InputSubmit && eventSystem != null && eventSystem.currentSelectedGameObject != null)
			{
				if(menuManager != null)
					menuManager.SelectedButton(eventSystem.currentSelectedGameObject);
				ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
			}
			
			if (InputCancel && eventSystem != null && eventSystem.currentSelectedGameObject != null) 
			{
				if(menuManager != null)
					menuManager.Back();
				ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
			}

			// True only if a handler marked the shared event data used.
			return data.used;
		}

		/// <summary>
		/// Check whether move input should be processed.
		/// </summary>
		private bool AllowMoveEventProcessing(float time)
		{
			// Any unlocked direction allows a move at once. Otherwise the move is allowed only
			// after nextAction has passed. With no input it still returns true once the delay
			// expires, and the zero vector is then skipped below.
			bool allow = InputLeft | InputRight;
			allow |= InputUp | InputDown;
			allow |= time > nextAction;
			return allow;
		}

		/// <summary>
		/// Process move keys.
		/// </summary>
		private bool SendMoveEventToSelectedObject()
		{
			float time = Time.unscaledTime;
			
			if (!AllowMoveEventProcessing(time))
				return false;
			
			Vector2 movement = RawMoveVector;

			// With a 0.6 dead zone and raw values of -1, 0 or 1, any pressed direction passes.
			var axisEventData = GetAxisEventData(movement.x, movement.y, 0.6f);
			if (!Mathf.Approximately(axisEventData.moveVector.x, 0f)
				|| !Mathf.Approximately(axisEventData.moveVector.y, 0f))
			{
				// Only when a move handler ran does the direction reported in moveDir get locked.
				if(ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, axisEventData, ExecuteEvents.moveHandler))
				{
					switch (axisEventData.moveDir) {
					case MoveDirection.Left:
						_inputLeftLock = true;
						break;
					case MoveDirection.Right:
						_inputRightLock = true;
						break;
					case MoveDirection.Up:
						_inputUpLock = true;
						break;
					case MoveDirection.Down:
						_inputDownLock = true;
						break;
					}
				}

			}

			// Runs on every call that passes the check, even when no move was sent.
			nextAction = time + 1f / inputActionsPerSecond;
			return axisEventData.used;
		}

		/// <summary>
		/// Ensure that something is selected.
		/// </summary>
		private bool ResetSelection()
		{
			var data = GetBaseEventData();
			eventSystem.SetSelectedGameObject(null, data);

			bool selected = false;
			var toSelect = eventSystem.currentSelectedGameObject;
			selected = true;
			eventSystem.SetSelectedGameObject(toSelect, data);

			return selected;
		}

		/// <summary>
		/// Process all update events.
		/// </summary>
		private bool SendUpdateEventToSelectedObject()
		{
			// Returns false when nothing is selected. Otherwise it returns whether the update
			// handler used the event.
			if(eventSystem.currentSelectedGameObject == null)
				return false;
			
			var data = GetBaseEventData();
			ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
			return data.used;
		}
	}
}
