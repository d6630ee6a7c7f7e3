/*
 * Music volume slider: Start loads it from the saved music volume, and OnChangeVolume writes the
 * slider value back.
 */
namespace Calretro.Game.Gui
{
    using Inputs.MusicSound;
    using Singleton;
    using UnityEngine;
    using UnityEngine.UI;

    public class UIMusic : MonoBehaviour
    {
        private Slider slider;

        public void OnChangeVolume()
        {
            SingleDontDestroy<Preferency>.instance.volumeMusic = slider.value;
        }
        public void Start()
        {
            slider = GetComponent<Slider>();
            slider.value = SingleDontDestroy<Preferency>.instance.volumeMusic;
        }
    }
}
