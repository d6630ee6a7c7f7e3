/*
 * Drives one match type's options panel as a vertical list of UIModeUnit rows, using a
 * coroutine-style state machine that is created anew each time the panel is shown. Rows are
 * collected once from children named "1", "2" and so on, followed by a "go" child, and Initiation
 * copies the saved Mode values into them. The selected row is tracked by currentUnit, whose setter
 * flags rows as used. Rows report back through OnSaveValues and OnGo, and StCurrent consumes those
 * messages, writing changed values into the Modesdoc and saving it. Back closes the parent
 * UIModeOptions and hides this panel once the hide animation has finished.
 */
using System.Collections.Generic;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;
namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public class UIModeMatch : MonoBehaviour
    {
        /// <summary>
        /// Used to pick this panel's Mode from the Modesdoc, and by UIModeOptions to file the panel
        /// under its death or race slot.
        /// </summary>
        public MatchTypes type;
        private LinkedList<UIModeUnit> units;
        private States state;
        private PropertyControl joy;
        private Modesdoc modes;
        private List<PropertyControl> keys = new List<PropertyControl>();

        private LinkedListNode<UIModeUnit> _currentUnit;
        /// <summary>
        /// Set by OnGo and cleared by StCurrent when it switches to StGo.
        /// </summary>
        private bool msgModeUnitGo;
        /// <summary>
        /// Row waiting to be saved; set by OnSaveValues and cleared by StSaveValues after the
        /// document is written.
        /// </summary>
        private UIModeUnit msgSaveValues;

        #region Properties
        public bool isShow
        {
            get { return gameObject.activeSelf; }
            set
            {
                // Showing an already active panel is ignored, so its state machine and selection
                // are not reset; hiding always runs.
                if (value && gameObject.activeSelf) return;

                gameObject.SetActive(value);
                // Every show starts a fresh machine at StIdle, which selects the last row; every
                // hide releases the selected row.
                if (value)
                { state = new States(StIdle, true); }
                else
                {
                    if (currentUnit != null) currentUnit.Value.isUsed = false;
                    currentUnit = null;
                }
            }
        }
        private LinkedListNode<UIModeUnit> currentUnit
        {
            get { return _currentUnit; }
            set
            {
                // Releasing the old node before flagging the new one keeps at most one row used; a
                // row's isUsed setter also recolors it and restarts its own states.
                if (_currentUnit != null) _currentUnit.Value.isUsed = false;
                _currentUnit = value;
                if (value != null) _currentUnit.Value.isUsed = true;
            }
        }
        #endregion

        /// <summary>
        /// Only records the row; the value is applied later by StSaveValues, once StCurrent polls
        /// with the options visible.
        /// </summary>
        public void OnSaveValues(UIModeUnit unit)
        {
            msgSaveValues = unit;
        }
        public void OnGo()
        {
            msgModeUnitGo = true;
        }
        public void Awake()
        {
            TakeAllUnits();
            currentUnit = null;
        }
        public void Start()
        {
            joy = SingleDontDestroy<InputControl>.instance.joypad;
            keys = SingleDontDestroy<InputControl>.instance.keyboardAll;
        }
        public void Update()
        {
            if (state) state.Update();
        }

        /// <summary>
        /// Relies on units collected in Awake. Each row whose nameMode matches a Mode property gets
        /// that value as text, "True" or "False" for bools and a number such as "3" for bestOff,
        /// and then shows its child with that name. Rows with other names, such as "go", are left
        /// unchanged.
        /// </summary>
        public void Initiation(Modesdoc modes)
        {
            this.modes = modes;
            Mode mode = this.modes.GetMode(type);
            foreach (UIModeUnit unit in units)
            {
                if (unit.nameMode == Mode.PROP_NAME_KNIFE)
                { unit.modeValue = mode.knife.ToString(); }
                else if (unit.nameMode == Mode.PROP_NAME_BEST_OFF)
                { unit.modeValue = mode.bestOff.ToString(); }
                else if (unit.nameMode == Mode.PROP_NAME_GRENADE)
                { unit.modeValue = mode.grenade.ToString(); }
            }
        }

        private void TakeAllUnits()
        {
            // Builds the list only once.
            if (units != null) return;

            units = new LinkedList<UIModeUnit>();
            UIModeUnit value = null;
            Transform tr = null;
            for (int i = 0, l = transform.childCount; i < l; i++)
            {
                // Children must be numbered from "1" with no gaps: with children "1", "2", "4" and
                // "go", the loop stops at the missing "3" and keeps only "1" and "2". "go" is then
                // appended, so when it exists it is always the last node.
                tr = transform.Find((i + 1).ToString());
                if (tr == null) break;
                value = tr.GetComponent<UIModeUnit>();
                if (value != null)
                { units.AddLast(value); }
            }

            tr = transform.Find("go");
            if (tr != null)
            {
                value = tr.GetComponent<UIModeUnit>();
                if (value != null)
                { units.AddLast(value); }
            }
        }

        #region STATES
        private IEnumerator<bool> StIdle()
        {
            // Starts on the last row, which is the "go" row when one exists.
            currentUnit = units.Last;
            yield return true;
            state.SetState(StCurrent);
        }
        private IEnumerator<bool> StCurrent()
        {
            while (true)
            {
                // Input and messages are ignored while the options animator is not visible;
                // pending messages stay set until it is.
                if (SingleTemp<UIModeOptions>.instance.isVisible)
                {
                    // Checks run in a fixed order: navigation takes priority over back, and back
                    // over pending save and go messages.
                    if (joy.IsUp || InputControl.IsKeyUp(keys))
                    { state.SetState(StUp); break; }
                    if (joy.IsDown || InputControl.IsKeyDown(keys))
                    { state.SetState(StDown); break; }

                    if (joy.IsBack || Input.GetKey(KeyCode.Escape))
                    { state.SetState(StBack); break; }

                    if (msgSaveValues != null)
                    { state.SetState(StSaveValues); break; }

                    if (msgModeUnitGo)
                    {
                        msgModeUnitGo = false;
                        state.SetState(StGo);
                        break;
                    }
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StDown()
        {
            // No wrap-around: at the last row Down keeps the selection. The loop then waits for
            // release, so holding the key moves one row only.
            if (currentUnit.Next != null) currentUnit = currentUnit.Next;
            while (joy.IsDown || InputControl.IsKeyDown(keys))
            { yield return true; }
            state.SetState(StCurrent);
        }
        private IEnumerator<bool> StUp()
        {
            if (currentUnit.Previous != null) currentUnit = currentUnit.Previous;
            while (joy.IsUp || InputControl.IsKeyUp(keys))
            { yield return true; }
            state.SetState(StCurrent);
        }

        private IEnumerator<bool> StBack()
        {
            // Turns off the parent's showMode flag, then waits until its animator reaches the
            // closed idle state before hiding this panel.
            UIModeOptions modeOptions = transform.parent.GetComponent<UIModeOptions>();
            modeOptions.isVisible = false;
            while (true)
            {
                if (modeOptions.isHideAnimState)
                {
                    state.SetState(StEnd);
                    break;
                }
                yield return true;
            }
        }
        private IEnumerator<bool> StEnd()
        {
            // Deactivating the GameObject stops its Update calls, so the endless loop below is not
            // advanced; the next show replaces the machine.
            isShow = false;
            while (true)
            { yield return true; }
        }

        /// <summary>
        /// Parks the machine once the go row has started the scene change, so no further navigation
        /// is handled.
        /// </summary>
        private IEnumerator<bool> StGo()
        {
            while (true)
            { yield return true; }
        }

        private IEnumerator<bool> StSaveValues()
        {
            // Parses the row's displayed child name back into the Mode property of the same name.
            // bool.Parse accepts "True"/"False" and int.Parse a number, so the child names must
            // take those forms or the parse throws.
            Mode currentMode = modes.GetMode(type);
            if (msgSaveValues.nameMode == Mode.PROP_NAME_KNIFE)
            { currentMode.knife = bool.Parse(msgSaveValues.modeValue); }
            else if (msgSaveValues.nameMode == Mode.PROP_NAME_BEST_OFF)
            { currentMode.bestOff = int.Parse(msgSaveValues.modeValue); }
            else if (msgSaveValues.nameMode == Mode.PROP_NAME_GRENADE)
            { currentMode.grenade = bool.Parse(msgSaveValues.modeValue); }

            // Writes the whole document after each change, even when nameMode matches none of the
            // three properties.
            Modesdoc.Save(modes);
            msgSaveValues = null;
            yield return true;
            state.SetState(StCurrent);
        }
        #endregion
    }
}
