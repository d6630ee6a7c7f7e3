/*
 * Runs the co-op join screen while its Menu (two levels up) is open. Each new controller that
 * presses an action is bound to the current free slot, and joins then advance through nextSelect.
 * A coroutine state machine sleeps until the menu opens, waits for the joining press to be
 * released, and idles while listening for joins, a level choice or back. It then finally builds
 * the multiplayer container. It also owns the pool of character indices that slots draw from and
 * return to, and the counts the slots use when someone backs out.
 */
using Calretro.Game.ContainerMulti;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IStateMethod = System.Collections.Generic.IEnumerator<bool>;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpPlayers : MonoBehaviour
    {
        Menu menu;
        States state;

        /// <summary>
        /// Slot the next joining controller is bound to; null stops joins until OnCurrentSelected
        /// sets it again.
        /// </summary>
        CoOpPlayerSelected current = null;
        /// <summary>
        /// Control of the last join, watched by StWaitForControls until its jump input is no longer
        /// held.
        /// </summary>
        MultiPlayerControl currentControl = null;

        /// <summary>
        /// Character indices not held by any slot; selectRandom removes one and selectedRelease
        /// adds one back.
        /// </summary>
        List<int> _selectRandom = new List<int> { 0, 1, 2, 3 };

        /// <summary>
        /// An empty string means no level has been chosen; any other value moves StIdle to
        /// StLevelSelected.
        /// </summary>
        public string msgLevelSelected = string.Empty;

        //============================================================================================

        public List<CoOpPlayerSelected> players { get; private set; }

        public int selectRandom
        {
            get
            {
                // The pool must not be empty, since indexing an empty List throws whatever
                // RandomRange returns.
                int indx = Utils.RandomRange(0, _selectRandom.Count - 1);
                int val = _selectRandom[indx];
                _selectRandom.RemoveAt(indx);
                return val;
            }
        }

        public int selectedRelease
        {
            set { _selectRandom.Add(value); }
        }

        /// <summary>
        /// A slot in StBack still counts, so StIdle cannot leave the menu while a player is backing
        /// out.
        /// </summary>
        public bool isSomeoneSelected
        {
            get
            {
                foreach (var p in players)
                    if (p.isReady || p.isBack) return true;

                return false;
            }
        }

        public int countSelected
        {
            get
            {
                int count = 0;
                foreach (var p in players)
                    if (p.isReady && p.control != null) count++;
                return count;
            }
        }

        //============================================================================================

        bool isPressBack
        {
            get
            {
                // True when either the joypad or the all-keyboard input reports back; false while
                // InputControl has no instance.
                return
                    InputControl.instance != null &&
                    (InputControl.instance.joypad != null && InputControl.instance.joypad.IsBack ||
                    InputControl.instance.keyboardAll != null && InputControl.isKeyBack(InputControl.instance.keyboardAll)
                    );
            }
        }

        //============================================================================================

        public void OnLevelSelected(string levelName)
        {
            msgLevelSelected = levelName;
        }

        public void OnCurrentSelected()
        {
            // Picks the first slot that is not ready, or players[0] when every slot is ready; with
            // A ready and B idle, current becomes B.
            current = players[0];
            foreach (var p in players)
                if (!p.isReady) { current = p; return; }
        }

        //============================================================================================


        public void Awake()
        {
            // Sorted by object name, so players[0] is the alphabetically first child slot.
            players = Utils.ToList<CoOpPlayerSelected>(transform).OrderBy(u => u.name).ToList<CoOpPlayerSelected>();
            menu = transform.parent.parent.GetComponent<Menu>();
            state = new States(StSleep);
        }

        public void Update()
        {
            if (state) state.Update();
        }

        //============================================================================================

        private void MakeMultiContainer()
        {
            // Each call creates a new scene object, and the level name is cleared afterwards.
            GameObject gameObj = new GameObject("container");
            ContainerMulitPlayer container = gameObj.AddComponent<ContainerMulitPlayer>();
            container.Add(players, msgLevelSelected);
            container.SetMultiLevel(msgLevelSelected);

            msgLevelSelected = string.Empty;
        }

        //============================================================================================

        IStateMethod StSleep()
        {
            // Every wake-up starts joins again from the first slot.
            current = players[0];
            do
            {
                yield return true;
            }
            while (!menu.IsOpen);

            state.SetState(StWaitForControls);
        }

        IStateMethod StIdle()
        {
            // lockBack stays set while idling here and is released only on the leave path below.
            MenuManager.instance.lockBack = true;
            currentControl = null;

            while (true)
            {
                if (!menu.IsOpen)
                {
                    state.SetState(StSleep);
                    break;
                }

                if (msgLevelSelected != string.Empty)
                {
                    state.SetState(StLevelSelected);
                    break;
                }

                // A press counts as a join only when no slot already holds that control according
                // to MultiPlayerControl.Compare. The assignment inside the condition keeps the
                // pressed control for StWaitForControls.
                if (current != null && (currentControl = InputControl.instance.actionPressed) != null && !players.Exists(p => MultiPlayerControl.Compare(p.control, currentControl)))
                {
                    current.OnSelected(currentControl);
                    current = current.nextSelect;

                    state.SetState(StWaitForControls);
                    break;
                }

                if (!isSomeoneSelected && isPressBack)
                {
                    // Replaces the whole state machine instead of calling SetState, then unlocks
                    // back and steps the menu back.
                    state = new States(StSleep);
                    MenuManager.instance.lockBack = false;
                    MenuManager.instance.Back();
                    break;
                }

                yield return true;
            }
        }

        IStateMethod StWaitForControls()
        {
            // Coming from StSleep, currentControl is null, so this exits after one frame; after a
            // join it waits until that control's jump input is no longer held.
            do
            {
                if (!menu.IsOpen)
                {
                    state.SetState(StSleep);
                    yield return false;
                }
                yield return true;
            }
            while (currentControl != null && currentControl.IsJump);

            state.SetState(StIdle);
        }

        IStateMethod StLevelSelected()
        {
            // Every slot moves to its level-selected state before the container is built from
            // them.
            foreach (var p in players) p.OnLevelSelected();
            MakeMultiContainer();
            while (true) yield return true;
        }

        //============================================================================================

    }
}
