/*
 * Shows the levels of one multiplayer mode page one at a time and lets the player pick one. Left
 * and right step through the levels array without wrap-around, hiding the arrow at each end, and
 * every step reports the level name to PointsOnLevel. Jump stores the level in
 * ContainerMulitPlayer and opens the mode-options overlay for this page's match type. UIMode
 * controls visibility: FirstView resets the page to level 0, and HideAllViews sets a flag that
 * makes StHide reset the arrows and deactivate the page.
 */
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.ContainerMulti;
using Calretro.Game.Gui.Multiplayer.ModeOptions;
using Calretro.Game.Gui.Multiplayer.PointsCount;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using Calretro.Game.State;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.Multiplayer
{
    public class UIModeLevels : MonoBehaviour
    {
        /// <summary>
        /// Passed to UIModeOptions.OnShowMatch to pick the death or race panel.
        /// </summary>
        public MatchTypes type;
        public AudioSource audioSource;
        /// <summary>
        /// Each entry is one level; its GameObject name is the level name stored for the match and
        /// sent to PointsOnLevel.
        /// </summary>
        public GameObject[] levels;
        private List<PropertyControl> keys = new List<PropertyControl>();
        public float waitArrowTime = 0.15f;
        public float arrowSize = 1.1f;
        public Color selectedColor = Color.red;

        private GameObject arrowLeft;
        private GameObject arrowRight;
        private Image arrowLeftImg;
        private Image arrowRightImg;
        /// <summary>
        /// Captured in Awake so StHide can restore the arrows even if a press effect was cut short.
        /// </summary>
        private Color arrowLeftBackupColor;
        private Color arrowRightBackupColor;
        private States states;
        private PropertyControl joy;

        private bool isPressed;
        private bool isHide;
        private int _currentLevels;
        #region Properties
        private int currentLevels
        {
            get { return _currentLevels; }
            set
            {
                // Deactivates the previous level and activates the new one without a bounds check,
                // so callers keep the index between 0 and levels.Length - 1.
                levels[Mathf.Abs(_currentLevels)].SetActive(false);
                _currentLevels = value;
                levels[Mathf.Abs(_currentLevels)].SetActive(true);
            }
        }
        #endregion
        public void Awake()
        {
            // The arrows are shared by all pages and live under "Levels" on the grandparent, not
            // on this object.
            Transform parent = transform.parent.parent;

            arrowLeft = parent.Find("Levels/arrow_left").gameObject;
            arrowRight = parent.Find("Levels/arrow_right").gameObject;

            arrowLeftImg = arrowLeft.GetComponent<Image>();
            arrowRightImg = arrowRight.GetComponent<Image>();

            arrowLeftBackupColor = arrowLeftImg.color;
            arrowRightBackupColor = arrowRightImg.color;

            states = new States(StIdle, true);
        }
        public void Start()
        {
            joy = SingleDontDestroy<InputControl>.instance.joypad;
            keys = SingleDontDestroy<InputControl>.instance.keyboardAll;

            HideShowArrow();
        }
        public void Update()
        {
            if (states) states.Update();
        }

        public void FirstView()
        {
            // Goes through the setter, so the previously shown level is deactivated.
            currentLevels = 0;
            isHide = false;
            SingleTemp<PointsOnLevel>.instance.OnShowStatisticOnLevel(levels[currentLevels].name);
            HideShowArrow();
        }
        public void HideAllViews()
        {
            // Only sets a flag; StIdle picks it up and switches to StHide, which does the
            // teardown.
            isHide = true;
        }
        private IEnumerator ShowPress(GameObject unit, Image img, Color backupColor)
        {
            isPressed = true;
            if (audioSource != null) audioSource.Play();
            img.color = selectedColor;
            unit.transform.localScale = Vector3.one * arrowSize;

            yield return new WaitForSeconds(waitArrowTime);

            unit.transform.localScale = Vector3.one;
            img.color = backupColor;
            isPressed = false;
        }
        private void HideShowArrow()
        {
            // With three levels, index 0 hides the left arrow, index 2 hides the right one, and
            // index 1 shows both; an arrow is activated only when it is inactive.
            if (currentLevels < 1)
            { arrowLeft.SetActive(false); }
            else if (!arrowLeft.activeSelf)
            { arrowLeft.SetActive(true); }

            if (currentLevels >= (levels.Length - 1))
            { arrowRight.SetActive(false); }
            else if (!arrowRight.activeSelf)
            { arrowRight.SetActive(true); }
        }
        #region STATE
        private IEnumerator<bool> StIdle()
        {
            // Re-runs the setter to activate the current level again, which is needed after StHide
            // deactivated every level.
            currentLevels = currentLevels;
            while (true)
            {
                Vector3 horizontal = joy.HorizontalDirection;
                // A stick push beyond 0.1 or a key both count; the bounds check means pushing
                // toward an edge at the first or last level does nothing.
                if ((horizontal.x < -0.1f || InputControl.IsKeyLeft(keys)))
                { if (currentLevels > 0) { states.SetState(StChangeLeft); break; } }
                if ((horizontal.x > 0.1f || InputControl.IsKeyRight(keys)))
                { if (currentLevels < (levels.Length - 1)) { states.SetState(StChangeRight); break; } }

                // Left and right are checked before jump, and jump before the hide flag.
                if (joy.IsJump || InputControl.IsKeyJump(keys))
                { states.SetState(StSelected); break; }

                if (isHide)
                {
                    states.SetState(StHide);
                    break;
                }
                yield return true;
            }
        }
        private IEnumerator<bool> StChangeLeft()
        {
            // StIdle checked the bounds before entering this state.
            currentLevels--;
            StartCoroutine(ShowPress(arrowLeft, arrowLeftImg, arrowLeftBackupColor));
            SingleTemp<PointsOnLevel>.instance.OnShowStatisticOnLevel(levels[currentLevels].name);
            HideShowArrow();
            Vector3 horizontal;
            // Waits for the press effect and the release, so one push moves one level.
            do
            {
                yield return true;
                horizontal = joy.HorizontalDirection;
            } while (isPressed || horizontal.x < -0.1f || InputControl.IsKeyLeft(keys));
            states.SetState(StIdle);
        }
        private IEnumerator<bool> StChangeRight()
        {
            currentLevels++;
            StartCoroutine(ShowPress(arrowRight, arrowRightImg, arrowRightBackupColor));
            SingleTemp<PointsOnLevel>.instance.OnShowStatisticOnLevel(levels[currentLevels].name);
            HideShowArrow();
            Vector3 horizontal;
            do
            {
                yield return true;
                horizontal = joy.HorizontalDirection;
            } while (isPressed || horizontal.x > 0.1f || InputControl.IsKeyRight(keys));
            states.SetState(StIdle);
        }

        private IEnumerator<bool> StSelected()
        {
            // Stores the level name and opens the options overlay; StIdle resumes at the first
            // check that finds the overlay animator in its closed idle state.
            string levelName = levels[currentLevels].name;
            SingleDontDestroy<ContainerMulitPlayer>.instance.SetMultiLevel(levelName);
            UIModeOptions mo = SingleTemp<UIModeOptions>.instance;
            mo.OnShowMatch(type);
            while (true)
            {
                if (mo.isHideAnimState)
                {
                    states.SetState(StIdle);
                    break;
                }
                yield return true;
            }
        }
        private IEnumerator<bool> StHide()
        {
            // Sets the field directly, skipping the setter, because the loop below deactivates
            // every level anyway.
            _currentLevels = 0;
            foreach (GameObject lvl in levels)
            { lvl.SetActive(false); }
            // Deactivating the GameObject stops any running ShowPress coroutines, so the arrow
            // scale and color are reset here by hand.
            arrowLeft.transform.localScale = Vector3.one;
            arrowRight.transform.localScale = Vector3.one;
            arrowLeftImg.color = arrowLeftBackupColor;
            arrowRightImg.color = arrowRightBackupColor;
            gameObject.SetActive(false);
            // Cleared after deactivation; the machine continues to StIdle on the first Update
            // after the page is shown again.
            isHide = false;
            yield return true;
            states.SetState(StIdle);
        }
        #endregion
    }
}
