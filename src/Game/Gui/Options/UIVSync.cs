/*
 * VSync toggle button backed by the saved Preferency value. On start it applies the saved
 * vSyncCount, waits half a second and then labels the button. Each press switches the count, saves
 * it and relabels after one second, ignoring presses meanwhile.
 */
namespace Calretro.Game.Gui.Options
{
    using Inputs.MusicSound;
    using Singleton;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class UIVSync : MonoBehaviour
    {
        private Button buttonVSync;

        private bool lockButton;

        public IEnumerator Start()
        {
            buttonVSync = GetComponent<Button>();
            
            // The saved setting overrides the current quality setting at start.
            int saveVSync = SingleDontDestroy<Preferency>.instance.vsync;
            int currentVSync = QualitySettings.vSyncCount;
            if (saveVSync != currentVSync)
            {
                QualitySettings.vSyncCount = saveVSync;
            }

            yield return new WaitForSeconds(0.5f);
            StartCoroutine(ChangeButtonTxt());
        }
        public void OnEnable()
        {
            lockButton = false;

        }
        public void ChangeVSync()
        {
            if (lockButton)
            {
                return;
            }

            int vSync = QualitySettings.vSyncCount;
            // Cycles 0 to 1 and 1 to 0; a current count of 2 becomes 1, since (2 + 1) % 2 is 1, so
            // pressing never reaches HALF.
            vSync = (vSync + 1) % 2;
            SingleDontDestroy<Preferency>.instance.vsync = vSync;
            QualitySettings.vSyncCount = vSync;

            StartCoroutine(ChangeButtonTxt());
        }
        private IEnumerator ChangeButtonTxt()
        {
            lockButton = true;
            yield return new WaitForSeconds(1.0f);
            if (buttonVSync != null)
            {
                buttonVSync.transform.GetChild(0).GetComponent<Text>().text = 
                    ConvertVSyncToString(QualitySettings.vSyncCount);
            }
            lockButton = false;
        }
        private string ConvertVSyncToString(int vsync)
        {
            switch (vsync)
            {
                case 1:
                    return "ON";
                case 2:
                    return "HALF";
                // Any count other than 1 or 2, including 0, reads OFF.
                default:
                    return "OFF";
            }
        }
    }
}
