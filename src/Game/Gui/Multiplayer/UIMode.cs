/*
 * Switches between the multiplayer mode pages, the UIModeLevels children named m_1, m_2 and so on,
 * with up and down. Pages are ordered by number and the selection wraps at both ends. The
 * currentMode setter asks the old page to hide, then activates and resets the new one. Input is
 * read only while the mode-options overlay is in its closed idle state, and each step plays a
 * short arrow press effect that must finish, along with the key release, before the next step.
 */
using System.Collections.Generic;
using System.Linq;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System.Collections;

namespace Calretro.Game.Gui.Multiplayer
{
    public class UIMode : MonoBehaviour
    {
        private LinkedList<UIModeLevels> mode = new LinkedList<UIModeLevels>();
        private List<PropertyControl> keys = new List<PropertyControl>();
        public AudioSource audioSource;
        public float waitArrowTime = 0.15f;
        public float arrowScale = 1.1f;
        public Color selectedColor = Color.red;

        private GameObject arrowUp;
        private GameObject arrowDown;
        private Image arrowUpImg;
        private Image arrowDownImg;
        private PropertyControl joy;
        private States states;

        private bool isPressed;
        private LinkedListNode<UIModeLevels> _currentMode;
        #region Properties
        private LinkedListNode<UIModeLevels> currentMode
        {
            get { return _currentMode; }
            set
            {
                // HideAllViews only sets a flag, and the old page deactivates itself from its own
                // state machine. The new node must not be null, so at least one matching child is
                // needed before Start.
                if (_currentMode != null) _currentMode.Value.HideAllViews();
                _currentMode = value;
                _currentMode.Value.gameObject.SetActive(true);
                _currentMode.Value.FirstView();
            }
        }
        #endregion
        public void Awake()
        {
            // The number is parsed, so m_2, m_10, m_1 become m_1, m_2, m_10 rather than text
            // order; the pattern is unanchored, so any name containing m_ followed by a digit is
            // kept.
            mode = new LinkedList<UIModeLevels>(
                Utils.ToList<UIModeLevels>(transform)
                .Where(t => Regex.IsMatch(t.name, @"m_[0-9]{1,}"))
                .OrderBy(t => int.Parse(Regex.Match(t.name, @"m_([0-9]{1,})").Groups[1].Value)));

            arrowUp = transform.Find("arrow_up").gameObject;
            arrowDown = transform.Find("arrow_down").gameObject;

            arrowUpImg = arrowUp.GetComponent<Image>();
            arrowDownImg = arrowDown.GetComponent<Image>();

            states = new States(StIdle, true);
        }

        public void Start()
        {
            joy = SingleDontDestroy<InputControl>.instance.joypad;
            keys = SingleDontDestroy<InputControl>.instance.keyboardAll;

            currentMode = mode.First;
        }
        public void Update()
        {
            states.Update();
        }

        private IEnumerator ShowPress(GameObject unit, Image img)
        {
            isPressed = true;
            if (audioSource != null) audioSource.Play();
            // The color is read on each call. The states wait for isPressed to clear, so a new
            // press never starts while the tint is still applied, and the stored color is the
            // untinted one.
            Color backupColor = img.color;
            img.color = selectedColor;
            unit.transform.localScale = Vector3.one * arrowScale;

            yield return new WaitForSeconds(waitArrowTime);

            img.color = backupColor;
            unit.transform.localScale = Vector3.one;
            isPressed = false;
        }

        #region STATES
        private IEnumerator<bool> StIdle()
        {
            while (true)
            {
                // Up and down are ignored while the options overlay is open or still animating.
                if (SingleTemp<ModeOptions.UIModeOptions>.instance.isHideAnimState)
                {
                    if (joy.IsUp || InputControl.IsKeyUp(keys)) { states.SetState(StChangeUp); break; }
                    if (joy.IsDown || InputControl.IsKeyDown(keys)) { states.SetState(StChangeDown); break; }
                }
                yield return true;
            }
        }

        private IEnumerator<bool> StChangeUp()
        {
            // Wraps: Up on the first page goes to the last.
            if (currentMode.Previous != null) currentMode = currentMode.Previous;
            else currentMode = mode.Last;
            StartCoroutine(ShowPress(arrowUp, arrowUpImg));
            do
            {
                yield return true;
            } while (isPressed || joy.IsUp || InputControl.IsKeyUp(keys));
            states.SetState(StIdle);
        }
        private IEnumerator<bool> StChangeDown()
        {
            if (currentMode.Next != null) currentMode = currentMode.Next;
            else currentMode = mode.First;
            StartCoroutine(ShowPress(arrowDown, arrowDownImg));
            do
            {
                yield return true;
            } while (isPressed || joy.IsDown || InputControl.IsKeyDown(keys));
            states.SetState(StIdle);
        }
        #endregion
    }
}
