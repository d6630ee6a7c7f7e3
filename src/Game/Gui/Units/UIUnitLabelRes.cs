/*
 * Resolution picker widget. After a one-second delay it loads the screen's supported resolutions
 * into a linked list and sets a cursor on the entry that matches the current width and height.
 * ChangeLeft and ChangeRight move the cursor to the neighbouring node, refresh the label and
 * briefly flash the pressed arrow. ConfirmSelected applies the cursor's resolution and keeps the
 * current fullscreen flag. Awake must run first, because it finds the child label and arrows by
 * name.
 */
using System.Collections;
using Calretro.Game.Singleton;
using UnityEngine;
using UnityEngine.UI;

namespace Calretro.Game.Gui.Units
{
    public class UIUnitLabelRes : MonoBehaviour
    {
        public Color colorPress = Color.red;
        public float maxSizePress = 1.2f;
        public bool isPress { get; private set; }
        public AudioSource audioSource;
        public float showPressTime = 0.2f;
        Text txt;
        System.Collections.Generic.LinkedList<Resolution> allResolutions;
        System.Collections.Generic.LinkedListNode<Resolution> currentResolution;
        Transform leftButton;
        Transform rightButton;
        Image leftColor;
        Image rightColor;

        /// <summary>
        /// Write-only setter that formats a resolution as width x height, for example 1920x1080.
        /// </summary>
        private Resolution Txt {
            set {
                txt.text = string.Format("{0}x{1}", value.width, value.height);
            }
        }

        public void Awake() {
            txt = transform.Find("Text").GetComponent<Text>();
            leftButton = transform.Find("left");
            rightButton = transform.Find("right");
            leftColor = leftButton.GetComponent<Image>();
            rightColor = rightButton.GetComponent<Image>();
        }

        public IEnumerator Start() {

            // The list is built only after this wait, so arrow presses in the first second find a
            // null cursor and are ignored.
            yield return new WaitForSeconds(1);

            allResolutions = new System.Collections.Generic.LinkedList<Resolution>(Screen.resolutions);
            var nextRes = allResolutions.First;
            // If no listed resolution matches the current width and height, currentResolution
            // stays null, and the arrows and ConfirmSelected then do nothing.
            while (nextRes != null) {
                if (nextRes.Value.width == Screen.currentResolution.width  
                    && nextRes.Value.height == Screen.currentResolution.height) {
                    currentResolution = nextRes;
                    break;
                }
                nextRes = nextRes.Next;
            }
            // The label shows the live screen resolution rather than the matched node, so text
            // appears even when nothing matched.
            Txt = Screen.currentResolution;
        }

        public void ChangeLeft()
        {
            var nextRes = currentResolution?.Previous;
            if (nextRes != null) {
                currentResolution = nextRes;
                Txt = currentResolution.Value;
                StartCoroutine(ShowSelected(leftButton, leftColor));
            }
        }

        public void ChangeRight()
        {
            var nextRes = currentResolution?.Next;
            if (nextRes != null) {
                currentResolution = nextRes;
                Txt = currentResolution.Value;
                StartCoroutine(ShowSelected(rightButton, rightColor));
            }
        }

        public void ConfirmSelected()
        {         
            if (currentResolution != null)
                Screen.SetResolution(currentResolution.Value.width, currentResolution.Value.height, Screen.fullScreen);  
        }

        /// <summary>
        /// Scales the button by maxSizePress and tints its image with colorPress for showPressTime
        /// seconds, then restores scale 1 and the saved colour; isPress is true in the meantime.
        /// </summary>
        IEnumerator ShowSelected(Transform button, Image img) {
            isPress = true;
            if (audioSource != null) {
                audioSource.Play();
            }
            button.transform.localScale = Vector3.one * maxSizePress;
            var backupColor = img.color;
            img.color = colorPress;
            yield return new WaitForSeconds(showPressTime);
            button.transform.localScale = Vector3.one;
            img.color = backupColor;
            isPress = false;
        }
    }
}
