/*
 * End-of-match menu offering rematch or exit. It ignores input until its animator reaches the
 * rematch stop state, then moves between the two options with up or down from the joypad or the
 * keyboard sets, blinking the matching arrow. On jump it fades out, ends the level music and loads
 * either the current level again or the multiplayer stage menu. OnShow starts the show animation
 * and locks pausing, and the lock is released just before the scene load.
 */
namespace Calretro.Game.Gui.MultiScene.Winner
{
    using Fx;
    using Inputs;
    using Music;
    using SingleScene.Pause;
    using Singleton;
    using State;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class GUIMPMenu : MonoBehaviour
    {
        private static readonly string ANIM_MSG_SHOW = "show";

        public AudioSource audioSource;
        public Color selectedColor = Color.red;
        public float selectedTime = 0.15f;
        public float selectedSize = 1.2f;

        /// <summary>
        /// Node of the option now shown; only that option's object is active.
        /// </summary>
        private LinkedListNode<GameObject> selected;
        /// <summary>
        /// Options in screen order, rematch first; their object names are what StSelect switches
        /// on.
        /// </summary>
        private LinkedList<GameObject> allSelected = new LinkedList<GameObject>();
        private GameObject arrowUp, arrowDown;
        private Image arrowUpImg, arrowDownImg;
        
        
        private PropertyControl joy;
        private List<PropertyControl> keys = new List<PropertyControl>();

        private States states;
        private Animator anim;
        /// <summary>
        /// True while Blink runs; the arrow states stay until this clears and the direction is
        /// released, so one press moves the selection one step.
        /// </summary>
        private bool isPressed;

        private bool isMenuRematchStop
        {
            get
            {
                return anim.GetCurrentAnimatorStateInfo(0).IsName("Multi_Menu_Rematch_stop");
            }
        }
        /// <summary>
        /// Write-only; does nothing when no UIPauseLevel instance exists.
        /// </summary>
        private bool tryLockPause
        {
            set
            {
                if (SingleTemp<UIPauseLevel>.instance != null)
                {
                    SingleTemp<UIPauseLevel>.instance.lockPause = value;
                }
            }
        }
        public void OnShow()
        {
            anim.SetBool(ANIM_MSG_SHOW, true);
            tryLockPause = true;
        }
        public void Awake()
        {
            anim = GetComponent<Animator>();

            allSelected.AddLast(transform.Find("Selection/Choose/rematch").gameObject);
            allSelected.AddLast(transform.Find("Selection/Choose/exit").gameObject);

            arrowUp = transform.Find("Selection/up").gameObject;
            arrowDown = transform.Find("Selection/down").gameObject;
            arrowUpImg = arrowUp.GetComponent<Image>();
            arrowDownImg = arrowDown.GetComponent<Image>();

            // The machine starts in the waiting state, so input does nothing until the intro
            // animation ends.
            states = new States(StWaitForEnd, true);
        }
        public void Start()
        {
            joy = SingleDontDestroy<InputControl>.instance.joypad;
            keys = SingleDontDestroy<InputControl>.instance.keyboardAll;

            foreach (GameObject g in allSelected)
            {
                g.SetActive(false);
            }
            // Start hides every option and then shows the first, so the menu opens on rematch; it
            // relies on Awake having filled the list.
            selected = allSelected.First;
            selected.Value.SetActive(true);
        }
        public void Update()
        {
            if (states)
            {
                states.Update();
            }
        }
        /// <summary>
        /// Highlights an arrow for selectedTime seconds with selectedColor and selectedSize, then
        /// restores the saved colour and sets the scale back to one.
        /// </summary>
        private IEnumerator Blink(GameObject unit, Image img)
        {
            isPressed = true;

            if (audioSource != null)
            {
                audioSource.Play();
            }

            Color backupColor = img.color;

            img.color = selectedColor;
            unit.transform.localScale = Vector3.one * selectedSize;

            yield return new WaitForSeconds(selectedTime);

            img.color = backupColor;
            unit.transform.localScale = Vector3.one;

            isPressed = false;
        }
        private IEnumerator<bool> StWaitForEnd()
        {
            while (true)
            {
                // Checks the animator's base layer each frame for Multi_Menu_Rematch_stop before
                // accepting input.
                if (isMenuRematchStop)
                {
                    states.SetState(StIdle);
                    break;
                }
                yield return true;
            }
            yield break;
        }
        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                if (joy.IsUp || InputControl.IsKeyUp(keys))
                {
                    states.SetState(StArrowUp);
                    break;
                }
                if (joy.IsDown || InputControl.IsKeyDown(keys))
                {
                    states.SetState(StArrowDown);
                    break;
                }
                if (joy.IsJump || InputControl.IsKeyJump(keys))
                {
                    states.SetState(StSelect);
                    break;
                }
                yield return true;
            }
            yield break;
        }
        private IEnumerator<bool> StArrowUp()
        {
            StartCoroutine(Blink(arrowUp, arrowUpImg));

            // Wraps around: from rematch, the first node, Previous is null, so the last option,
            // exit, is chosen.
            LinkedListNode<GameObject> up = selected.Previous;

            if (up == null)
            {
                up = allSelected.Last;
            }

            // The new option is shown before the old one is hidden; with two options they are
            // different objects.
            up.Value.SetActive(true);
            selected.Value.SetActive(false);
            selected = up;

            // Holds until the blink ends and up is released, then returns to idle.
            do
            {
                yield return true;
            }
            while (isPressed || joy.IsUp || InputControl.IsKeyUp(keys));
            
            states.SetState(StIdle);

            yield break;
        }
        private IEnumerator<bool> StArrowDown()
        {
            StartCoroutine(Blink(arrowDown, arrowDownImg));

            // Wraps the same way: from exit, Next is null, so the first option is chosen.
            LinkedListNode<GameObject> down = selected.Next;
            
            if (down == null)
            {
                down = allSelected.First;
            }

            down.Value.SetActive(true);
            selected.Value.SetActive(false);
            selected = down;

            do
            {
                yield return true;
            }
            while (isPressed || joy.IsDown || InputControl.IsKeyDown(keys));
            // Waits one more frame after release before going back to idle.
            yield return true;

            states.SetState(StIdle);

            yield break;
        }
        private IEnumerator<bool> StSelect()
        {
            // FADE_MP is looked up two levels above this object, activated and started.
            Animator fade = transform.parent.parent.Find("FADE_MP").GetComponent<Animator>();
            fade.gameObject.SetActive(true);
            fade.SetBool("start", true);
            SingleDontDestroy<MusicManager>.instance.OnLevelMusicEnd();

            // The scene is loaded only once the fade has reached Multi_fade_wait.
            while(!fade.GetCurrentAnimatorStateInfo(0).IsName("Multi_fade_wait"))
            {
                yield return true;
            }

            tryLockPause = false;

            // Switches on the selected object's name; an option with any other name loads nothing.
            switch (selected.Value.name)
            {
                case "rematch":
                    FxLoaderView.LoadScene(FxLoaderView.currentLevelName);
                    break;
                case "exit":
                    FxLoaderView.LoadScene("menu_multiplayer_stage");
                    break;
            }

            // Never leaves this state, so no further input is read after the load call.
            while (true)
            {
                yield return true;
            }
        }
    }
}
