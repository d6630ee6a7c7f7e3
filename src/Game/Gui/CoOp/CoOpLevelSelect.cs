/*
 * One entry in the co-op level list. Entries form a chain: nextLevel is set in the inspector, and
 * Awake back-links upLevel. Each entry runs its own state machine. It first shows completion and
 * stays locked until the entry above is completed. It then idles until selected. While selected,
 * it reads the combined player input from the parent CoOpLevels: up and down hand the selection to
 * a neighbour, and jump reports this level. Selecting plays a sound and a short scale pulse, and
 * input is ignored until the pulse ends.
 */
using Calretro.Game.Fx;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.Map.Xml;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Game.Gui.CoOp
{
    public class CoOpLevelSelect : MonoBehaviour
    {
        public string levelName;
        public string levelNameFinish;
        /// <summary>
        /// Awake of this entry sets nextLevel.upLevel to this entry, so each entry's upLevel is
        /// whichever entry lists it as next.
        /// </summary>
        public CoOpLevelSelect nextLevel;
        public AudioSource buttonSound;

        private CoOpLevels parentLevel;
        private States state;
        private GameObject txtSelected;
        private GameObject txtNoSelected;
        private GameObject txtLockSelected;
        /// <summary>
        /// True during the selection pulse; StSelected ignores input meanwhile, so one press cannot
        /// move the selection through several entries.
        /// </summary>
        private bool isPressed;
        private GameObject details;
        private GameObject detailsLevelDone;

        public float waitSelectTime = 0.15f;
        public float selectScale = 1.25f;

        public bool isSelected
        {
            get
            {
                // Selection is stored as the active flag of the highlighted name text.
                return this.txtSelected.activeSelf;
            }
            set
            {
                this.txtSelected.SetActive(value);
                this.txtNoSelected.SetActive(!value);
                this.details.SetActive(value);

                if (value)
                {
                    // Only selecting starts the sound and pulse; deselecting does not.
                    StartCoroutine(this.ShowPress());
                }
            }
        }

        public CoOpLevelSelect upLevel { get; private set; }

        public bool isCompleted
        {
            get
            {
                return this.detailsLevelDone.activeSelf;
            }
        }

        public bool isCanSelected
        {
            get
            {
                // Reports false while the state machine is in StCheck, which is while the entry is
                // still locked, so StDown will not move into it.
                return this.state != this.StCheck;
            }
        }

        public void Awake()
        {
            this.txtSelected = this.transform.Find("level_name").gameObject;
            this.txtNoSelected = this.transform.Find("level_name_no").gameObject;
            this.details = this.transform.Find("details").gameObject;
            this.detailsLevelDone = this.details.transform.Find("completed").gameObject;
            // Entries sit two levels below CoOpLevels, under its "scrolled" child.
            this.parentLevel = this.transform.parent.parent.GetComponent<CoOpLevels>();
            this.isSelected = false;

            if (this.nextLevel != null)
            {
                this.nextLevel.upLevel = this;
            }

            // The locked text is optional here, but StCheck activates it for any entry with an
            // upLevel, so those entries need this child.
            Transform trLocked = this.transform.Find("level_name_locked");

            if (trLocked != null)
            {
                this.txtLockSelected = trLocked.gameObject;
            }
        }

        public void Start()
        {
            this.state = new States(StCheck, true);
        }

        public void Update()
        {
            if (this.state) this.state.Update();
        }

        IEnumerator ShowPress()
        {
            this.isPressed = true;

            if (this.buttonSound != null)
            {
                this.buttonSound.Play();
            }

            this.txtSelected.transform.localScale = Vector3.one * this.selectScale;
            yield return new WaitForSeconds(this.waitSelectTime);
            this.txtSelected.transform.localScale = Vector3.one;

            this.isPressed = false;
        }

        //
        // States
        //

        IEnumerator<bool> StCheck()
        {
            // A saved record for levelNameFinish means this level was completed.
            Level currentLevel = SingleDontDestroy<MapManager>.instance.GetLevel(this.levelNameFinish);

            if (currentLevel != null)
            {
                this.detailsLevelDone.SetActive(true);
            }

            // The first entry, which has no upLevel, is never locked; the others poll every frame
            // until the entry above is completed.
            if (this.upLevel != null)
            {
                this.txtLockSelected.SetActive(true);

                while (true)
                {
                    if (this.upLevel.isCompleted)
                    {
                        this.txtLockSelected.SetActive(false);

                        break;
                    }

                    yield return true;
                }
            }

            state.SetState(StIdle);
        }

        IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (this.isSelected)
                {
                    state.SetState(StSelected);

                    break;
                }

                yield return true;
            }

            // Keeps yielding while up or down is held, so the press that moved the selection is
            // not read again.
            do
            {
                yield return true;
            }
            while (this.parentLevel.isPressUp || this.parentLevel.isPressDown);
        }

        IEnumerator<bool> StSelected()
        {
            while (true)
            {
                if (!this.isSelected)
                {
                    state.SetState(StIdle);

                    break;
                }

                // Direction and jump presses are read only after the selection pulse has finished.
                if (!this.isPressed)
                {
                    if (this.parentLevel.isPressUp)
                    {
                        state.SetState(StUp);

                        break;
                    }

                    if (this.parentLevel.isPressDown)
                    {
                        state.SetState(StDown);

                        break;
                    }

                    if (this.parentLevel.isPressJump)
                    {
                        state.SetState(StJump);

                        break;
                    }
                }

                yield return true;
            }
        }

        IEnumerator<bool> StUp()
        {
            // With no entry above, the selection stays here; either way the state waits for up to
            // be released, so one press moves one step.
            if (this.upLevel != null)
            {
                this.upLevel.isSelected = true;
                this.isSelected = false;
            }

            state.SetState(StIdle);

            do
            {
                yield return true;
            }
            while (this.parentLevel.isPressUp);
        }

        IEnumerator<bool> StDown()
        {
            // Down moves only into an entry that exists and has left its locked check.
            if (this.nextLevel != null && this.nextLevel.isCanSelected)
            {
                this.nextLevel.isSelected = true;
                this.isSelected = false;
            }

            state.SetState(StIdle);

            do
            {
                yield return true;
            }
            while (this.parentLevel.isPressDown);
        }

        IEnumerator<bool> StJump()
        {
            // Reports the level once and then stays in this state, so further jump presses are not
            // reported again.
            this.parentLevel.OnLevelSelected(this.levelName);

            while (true)
            {
                yield return true;
            }
        }
    }
}
