/*
 * Drives one co-op player slot on the selection screen with a coroutine state machine that Update
 * steps each frame. The slot moves from idle, to selected with a randomly drawn character image,
 * and then to back or level-selected. The CoOpPlayers parent (fetched in Start) hands it a control
 * through OnSelected and the level through OnLevelSelected. Both calls only set flags, and the
 * running state reads those flags on a later Update. Slots form a chain through nextSelect, and
 * when a player backs out while others are selected, MoveSelected shifts later selected slots down
 * to fill the gap. Character indices come from the parent's pool and go back to it on back.
 */
using Calretro.Game.ContainerMulti;
using Calretro.Game.Inputs;
using Calretro.Game.State;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using IStateMethod = System.Collections.Generic.IEnumerator<bool>;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpPlayerSelected : MonoBehaviour
    {
        /// <summary>
        /// Passed as-is into each Container this slot builds.
        /// </summary>
        public int playerNumber;
        /// <summary>
        /// Next slot in the chain; a null here ends the walks in MoveSelected and the parent's join
        /// order.
        /// </summary>
        public CoOpPlayerSelected nextSelect;

        States state;

        /// <summary>
        /// Index of the character image drawn from the parent's pool; it stays -1 until SelectGuy
        /// runs.
        /// </summary>
        int indexSelected = -1;

        /// <summary>
        /// Children whose names contain a digit, in transform order; the one active image marks the
        /// chosen character.
        /// </summary>
        List<GameObject> imgs;
        CoOpPlayers parent;

        /// <summary>
        /// Mailbox flags set from outside and consumed by the state coroutines on their next step.
        /// </summary>
        bool msgIsSelected = false;
        bool msgLevelSelected = false;
        /// <summary>
        /// Number of selected slots, sampled when back is pressed, so StBack decides with the count
        /// from before this slot left.
        /// </summary>
        int msgCountSelected = 0;
        
        //============================================================================================

        public MultiPlayerControl control { get; private set; }
        public Container container
        { get { return new Container(control, instanceID, playerNumber); } }

        /// <summary>
        /// Position of the first active image in imgs, which is how Container learns the chosen
        /// character; it throws when no image is active, so read it only while a character is
        /// shown.
        /// </summary>
        public int instanceID
        {
            get
            {
                for (int i = 0; i < imgs.Count; i++)
                    if (imgs[i].activeSelf)
                        return i;

                throw new System.NotFiniteNumberException(string.Format("{0} - No item is selected", GetType().Name));
            }
        }

        /// <summary>
        /// A slot counts as ready once selected and stays ready after the level is chosen.
        /// </summary>
        public bool isReady { get { return state == StSelected || state == StLevelSelected; } }

        public bool isBack { get { return state == StBack; } }

        //============================================================================================

        public void OnSelected(MultiPlayerControl control)
        {
            msgIsSelected = true;
            this.control = control;
        }

        public void OnLevelSelected()
        {
            msgLevelSelected = true;
        }

        //============================================================================================

        public void Awake()
        {
            imgs = Utils.ToList(transform).Where(t => Regex.IsMatch(t.name, @"[0-9]+")).ToList();
            state = new States(StIdle);
        }

        public void Start()
        {
            parent = transform.parent.GetComponent<CoOpPlayers>();
        }

        public void Update()
        {
            if (state) state.Update();
        }

        //============================================================================================

        public void MoveDatas(CoOpPlayerSelected copyFrom)
        {
            // Takes over another slot's control, character index and visible image, and puts this
            // slot straight into StSelected. It then empties the source and returns it to StIdle.
            control = copyFrom.control;
            indexSelected = copyFrom.indexSelected;
            CopyImg(copyFrom);
            state = new States(StSelected);
            copyFrom.CleanDatas();
            copyFrom.state = new States(copyFrom.StIdle);
        }

        public void CleanDatas()
        {
            control = null;
            CleanImg();
        }

        private void CopyImg(CoOpPlayerSelected copyFrom)
        {
            // Copies active flags index by index, so this slot's imgs must be at least as long as
            // copyFrom's.
            for (int i = 0; i < copyFrom.imgs.Count; i++)
                imgs[i].SetActive(copyFrom.imgs[i].activeSelf);
        }

        private void CleanImg()
        {
            foreach (var img in imgs)
                img.SetActive(false);
        }

        //============================================================================================

        private void SelectGuy()
        {
            // Draws an index from the parent's pool, which removes it there until selectedRelease
            // puts it back.
            indexSelected = parent.selectRandom;
            imgs[indexSelected].SetActive(true);
        }

        private bool MoveSelected()
        {
            // Walks the chain from this slot; each slot not in StSelected is filled from the first
            // later slot that is ready, and that later slot is then emptied. Example with A, B and
            // C all selected and A backing out: A takes B's data, B becomes idle and takes C's,
            // and C is idle with nothing after it, leaving A and B selected. The inner break only
            // stops the search for the current slot; the outer walk goes on.
            CoOpPlayerSelected slot = this;
            CoOpPlayerSelected iter = null;

            bool isMoved = false;

            do
            {
                if (slot.state != StSelected)
                {
                    iter = slot.nextSelect;
                    do
                    {
                        if (iter != null)
                        {
                            if (iter.isReady && iter.container != null)
                            {
                                slot.MoveDatas(iter);
                                isMoved = true;
                                break;
                            }
                            iter = iter.nextSelect;
                        }
                    }
                    while (iter != null);
                }
                slot = slot.nextSelect;
            }
            while (slot != null);
            // The parent recomputes which slot takes the next join only when something shifted.
            if (isMoved) this.parent.OnCurrentSelected();
            return isMoved;
        }

        //============================================================================================

        IStateMethod StIdle()
        {
            while (true)
            {
                if (msgIsSelected)
                {
                    msgIsSelected = false;
                    SelectGuy();
                    state.SetState(StSelected);
                    break;
                }
                yield return true;
            }
            do { yield return true; } while (control.IsJump);
        }

        IStateMethod StSelected()
        {
            while (true)
            {
                if (control.IsBack)
                {
                    // Records the count before leaving and hands the character index back to the
                    // parent's pool.
                    msgCountSelected = parent.countSelected;
                    parent.selectedRelease = indexSelected;
                    state.SetState(StBack);
                    break;
                }

                if (msgLevelSelected)
                {
                    msgLevelSelected = false;
                    state.SetState(StLevelSelected);
                    break;
                }

                yield return true;
            }
        }

        IStateMethod StBack()
        {
            // Only this slot was selected, so there is nothing to shift. StIdle is set before
            // OnCurrentSelected, so this slot is already not ready when the parent looks for the
            // first free slot.
            if (msgCountSelected <= 1)
            {
                // CleanDatas clears control, so a copy is kept for the loop that yields while back
                // is still held.
                MultiPlayerControl controlBackup = control;
                CleanDatas();

                state.SetState(StIdle);
                parent.OnCurrentSelected();

                do { yield return true; } while (controlBackup.IsBack);
            }
            else if (!MoveSelected())
            {
                // No later ready slot could be moved in, so this slot empties exactly as in the
                // single-selected case.
                MultiPlayerControl controlBackup = control;
                CleanDatas();
                state.SetState(StIdle);
                parent.OnCurrentSelected();
                do
                {
                    yield return true;
                }
                while (controlBackup.IsBack);
            }

            msgCountSelected = 0;
            yield return true;
        }

        /// <summary>
        /// Final state: the slot stays ready and does nothing further.
        /// </summary>
        IStateMethod StLevelSelected()
        {
            while (true) yield return true;
        }

        //============================================================================================


    }
}
