/*
 * Represents one row of a match options panel. For ordinary rows, each child GameObject is one
 * possible value named by its text; objValue keeps just the chosen child active, and modeValue
 * reads or selects it by name. The parent UIModeMatch marks the selected row through isUsed, which
 * recolors it and restarts its state machine. Pressing jump on that row cycles to the next value
 * and posts the row to the parent for saving, while on the "go" row it fades out and loads the
 * chosen multiplayer level.
 */
using System.Collections.Generic;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Fx;
using Calretro.Game.Inputs;
using Calretro.Game.Music;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.Multiplayer.ModeOptions
{
    public class UIModeUnit : MonoBehaviour
    {
        public string nameMode;

        /// <summary>
        /// Highlight tint for the selected row; the Image's own color is stored on first use and
        /// restored on deselection.
        /// </summary>
        private static readonly Color COLOR_ACTIVE = new Color(0, 0.49f, 0.3f);
        private Image img;
        private Color backupColor;
        private List<PropertyControl> keys = new List<PropertyControl>();
        private LinkedList<GameObject> txts = new LinkedList<GameObject>();
        private PropertyControl joy;
        private States states;

        private bool _isUsed;
        private LinkedListNode<GameObject> _objValue;
        private UIModeMatch _parent;
        #region Properties
        public bool isUsed
        {
            get
            {
                return _isUsed;
            }
            set
            {
                _isUsed = value;
                // The Image and its original color are fetched on the first assignment.
                if (img == null)
                {
                    img = GetComponent<Image>();
                    backupColor = img.color;
                }
                img.color = value ? COLOR_ACTIVE : backupColor;
                // Every change of isUsed restarts the row at StWait, dropping whatever state it
                // was in.
                states = new States(StWait, true);
            }
        }
        public string modeValue
        {
            get { return objValue.Value.name; }
            set
            {
                // Linear search by child name; if no child has that name, the shown value stays as
                // it was.
                for (LinkedListNode<GameObject> node = txts.First; node != null; node = node.Next)
                {
                    if (node.Value.name == value)
                    { objValue = node; break; }
                }
            }
        }
        private LinkedListNode<GameObject> objValue
        {
            get { return _objValue; }
            set
            {
                // Hides the previous value before showing the new one.
                if (_objValue != null) _objValue.Value.SetActive(false);
                _objValue = value;
                if (_objValue != null) _objValue.Value.SetActive(true);
            }
        }
        private UIModeMatch parent
        {
            get
            {
                if (_parent == null)
                {
                    // Cached from the direct parent, which must carry the UIModeMatch that
                    // receives OnSaveValues and OnGo.
                    _parent = transform.parent.GetComponent<UIModeMatch>();
                }
                return _parent;
            }
        }
        #endregion

        public void Awake()
        {
            foreach (Transform tr in transform)
            {
                txts.AddLast(tr.gameObject);
                // The "go" row keeps all its children visible; other rows show a value only once
                // modeValue or StChange picks one.
                if (nameMode != "go")
                { tr.gameObject.SetActive(false); }
            }
        }
        public void Start()
        {
            states = new States(StWait, true);
            joy = SingleDontDestroy<InputControl>.instance.joypad;
            keys = SingleDontDestroy<InputControl>.instance.keyboardAll;
        }
        public void Update()
        {
            if (states) states.Update();
        }

        #region STATES
        /// <summary>
        /// Unselected rows wait here while the overlay animator is in its open state; the selected
        /// row passes through after one extra yield.
        /// </summary>
        private IEnumerator<bool> StWait()
        {
            while (!isUsed && SingleTemp<UIModeOptions>.instance.isShowAnimState) yield return true;
            yield return true;
            states.SetState(StIdle);
        }
        private IEnumerator<bool> StIdle()
        {
            // Yields at least once and then until jump is released, so the press that led here is
            // not taken as a new one.
            do
            {
                yield return true;
            } while (joy.IsJump || InputControl.IsKeyJump(keys));

            // Loops until jump is pressed or the row loses its used flag.
            while (true)
            {
                if (joy.IsJump || InputControl.IsKeyJump(keys))
                { states.SetState(StChange); break; }
                else if (!isUsed)
                { states.SetState(StWait); break; }

                yield return true;
            }
        }
        private IEnumerator<bool> StChange()
        {
            bool isGo = false;
            if (nameMode != "go")
            {
                // Cycles with wrap-around: with children "False" and "True" and "True" shown, Next
                // is null, so the value returns to "False".
                if (objValue.Next == null)
                { objValue = txts.First; }
                else objValue = objValue.Next;
            }
            else
            {
                isGo = true;
            }
            // Waits for the release plus one more yield before saving or leaving.
            while (joy.IsJump || InputControl.IsKeyJump(keys)) { yield return true; }
            yield return true;
            if (isGo)
            {
                states.SetState(StGo);
            }
            else
            {
                states.SetState(StSave);
            }
        }


        private IEnumerator<bool> StSave()
        {
            // Posts itself; UIModeMatch then reads modeValue from this row in StSaveValues.
            parent.OnSaveValues(this);
            yield return true;
            states.SetState(StIdle);
        }

        private IEnumerator<bool> StGo()
        {
            Animator fade = GameObject.Find("FADE_IN_menu").GetComponent<Animator>();
            fade.SetBool("start", true);
            SingleDontDestroy<MusicManager>.instance.OnLevelMusicEnd();
            // OnGo parks the panel's own machine in StGo, so it stops handling navigation during
            // the fade.
            parent.OnGo();

            while (true)
            {
                // The scene loads only once the fade animator reaches "fade_in_menu_on"; the level
                // name comes from ContainerMulitPlayer, where UIModeLevels stored it on selection.
                if (fade.GetCurrentAnimatorStateInfo(0).IsName("fade_in_menu_on"))
                {
                    FxLoaderView.LoadScene(
                        SingleDontDestroy<ContainerMulitPlayer>.instance.GetMultiLevelName());
                    break;
                }
                yield return true;
            }
            // Parks this row after the load request.
            while (true)
            { yield return true; }
        }
        #endregion
    }
}
