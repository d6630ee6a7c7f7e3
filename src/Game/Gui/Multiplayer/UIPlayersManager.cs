/*
 * Runs the multiplayer character-select menu. While its menu panel is open, it binds any control
 * that presses the action input to the first free UIPlayerChoose child and relays picks and
 * releases between panels. It starts a countdown once at least two bound panels have all locked a
 * choice, and when the countdown ends it creates a container object holding the panels. Back input
 * with no bound panel closes the menu through MenuManager.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;

namespace Calretro.Game.Gui.Multiplayer
{
	public class UIPlayersManager : MonoBehaviour
	{
		public Animator panelMenu;
		
		MultiPlayerControl currentMultiControl;
		LinkedList<UIPlayerChoose> players = new LinkedList<UIPlayerChoose>();
		State.States states;
		bool _isBackOut;
		Countdown countdown;

		bool isCanBack {
			// True only when no panel is active, so back input closes the menu only after every
			// player has left.
			get {
				foreach(var p in players) {
					if(p.isActive)
						return false;
				}
				return true;
			}
		}

		public void OnPlayerSelected(ChoosePlayerUnit unit)
		{
			foreach(var p in players)
				p.OnAnotherPlayerChoose(unit);
		}

		public void OnPlayerUnSelected(ChoosePlayerUnit unit)
		{
			foreach(var p in players)
				p.OnPlayerUnChoose(unit);
			CheckCountdown();
		}

		public void OnPlayerDeactivate(UIPlayerChoose player)
		{
			CheckCountdown();
		}

		public void Start()
		{
			states = new State.States(StWait, true);
			countdown = transform.parent.Find("a2_back_down/counter").GetComponent<Countdown>();
			FindPlayers();
		}

		public void Update()
		{
			if(states)
				states.Update();
		}

		void FindPlayers()
		{
			// Panels are children named P followed by one or two digits, ordered by name as
			// strings.
			foreach(var u in Utils.ToList(transform).Where(u=>Regex.IsMatch(u.name, @"^P[0-9]{1,2}$")).OrderBy(u=>u.name).ToList())
				players.AddLast(u.GetComponent<UIPlayerChoose>());
		}

		void CheckCountdown()
		{
			int count = 0;
			// Any active panel without a locked choice forces count to 0, and inactive panels are
			// skipped. With P1 and P2 locked and P3 unbound, count is 2 and the countdown starts;
			// with P1 locked and P2 still choosing, count is 0 and it stops.
			foreach(var p in players) {
				if(p.isActive) {
					if(p.isDone)
						++count;
					else {
						count = 0;
						break;
					}
				}
			}
			// A single locked player is not enough, and a countdown already running is not
			// restarted.
			if(count > 1) {
				if(!countdown.isActive)
					countdown.StartCountdown(MakeMultiContainer);
			}else if(countdown.isActive)
				countdown.StopCountdown();
		}

		void MakeMultiContainer()
		{
			new UnityEngine.GameObject("container").AddComponent<ContainerMulitPlayer>().Add(players);
		}

		System.Collections.Generic.IEnumerator<bool> StWait()
		{
			var joy = SingleDontDestroy<InputControl>.instance.joypad;
			var keys = SingleDontDestroy<InputControl>.instance.keyboardAll;

			// Waits at least one frame, and until jump is released on both joypad and keyboard,
			// before listening for players.
			do {
				yield return true;
			}while(joy != null && joy.IsJump || InputControl.IsKeyJump(keys));
			states.SetState(StIdle);
		}

		System.Collections.Generic.IEnumerator<bool> StIdle()
		{
			currentMultiControl = null;
			while(true) {
				if(!panelMenu.GetBool("IsOpen")) { yield return true; continue; } // its menu is closed
				currentMultiControl = SingleDontDestroy<InputControl>.instance.actionPressed;
				if(currentMultiControl != null) {
					states.SetState(StAdd);
					break;
				}else if(SingleDontDestroy<InputControl>.instance.controlHandling.IsButtonUp("B") && isCanBack) {
					states.SetState(StJoyBack);
					break;
				}else if(Input.GetKeyUp(KeyCode.Escape) && isCanBack) {
					states.SetState(StWaitForClose);
					break;
				}
				yield return true;
			}
			CheckCountdown();
		}

		System.Collections.Generic.IEnumerator<bool> StAdd()
		{
			// lockBack stays set until StWaitForClose clears it.
			SingleTemp<MenuManager>.instance.lockBack = true;
			if(currentMultiControl != null) {
				UIPlayerChoose add = null;
				foreach(var player in players) {
					// If any panel already holds this control, nothing is added, even when an
					// earlier free panel was found; otherwise the first inactive panel in name
					// order takes it.
					if(MultiPlayerControl.Compare(player.multiControl, currentMultiControl)) {
						add = null;
						break;
					}
					if(add == null && !player.isActive)
						add = player;
				}
				if(add != null)
					add.SetActive(currentMultiControl);
			}
			CheckCountdown();
			yield return true;
			states.SetState(StIdle);
		}

		System.Collections.Generic.IEnumerator<bool> StJoyBack()
		{
			var joy = SingleDontDestroy<InputControl>.instance.joypad;

			// After a B release, either a player joins or a further joypad back closes the menu;
			// nothing else leaves this state.
			while(true) {
				currentMultiControl = SingleDontDestroy<InputControl>.instance.actionPressed;
				if(currentMultiControl != null) {
					states.SetState(StAdd);
					break;
				}else if(joy != null && joy.IsBack) {
					states.SetState(StWaitForClose);
					break;
				}
				yield return true;
			}
		}

		System.Collections.Generic.IEnumerator<bool> StWaitForClose()
		{
			var joy = SingleDontDestroy<InputControl>.instance.joypad;
			var keys = SingleDontDestroy<InputControl>.instance.keyboardAll;

			// Back is unlocked and the menu is asked to close. Pressing jump before the panel
			// animator reaches Closed returns to StIdle; otherwise StWait follows once the menu is
			// closed.
			SingleTemp<MenuManager>.instance.lockBack = false;
			SingleTemp<MenuManager>.instance.Back();
			while(!panelMenu.GetCurrentAnimatorStateInfo(0).IsName("Closed")) {
				if(joy != null && joy.IsJump || InputControl.IsKeyJump(keys)) {
					states.SetState(StIdle);
					yield break;
				}
				yield return true;
			}
			states.SetState(StWait);
		}
	}
}
