/*
 * Fullscreen toggle button. Each press flips Screen.fullScreen and, after one second, writes ON or
 * OFF on the button's first child text; presses are ignored during that second.
 */
namespace Calretro.Game.Gui.Options
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class UIFullscreen : MonoBehaviour
    {
        private Button buttonFullScreen;

        /// <summary>
        /// True while a label update is pending; OnEnable clears it because deactivation stops the
        /// coroutine before it resets the flag.
        /// </summary>
        private bool lockButton;

        public void Start()
        {
            buttonFullScreen = GetComponent<Button>();
            StartCoroutine(ChangeButtonTxt());
        }
        public void OnEnable()
        {
            lockButton = false;
        }
        public void ChangeFullScreen()
        {
            if (lockButton)
            {
                return;
            }

            Screen.fullScreen = !Screen.fullScreen;

            StartCoroutine(ChangeButtonTxt());
        }
        private IEnumerator ChangeButtonTxt()
        {
            lockButton = true;
            yield return new WaitForSeconds(1.0f);
            if (buttonFullScreen != null)
            {
                buttonFullScreen.transform.GetChild(0).GetComponent<Text>().text = Screen.fullScreen ? "ON" : "OFF";
            }
            lockButton = false;
        }
    }
}
