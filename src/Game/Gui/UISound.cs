/*
 * Effects volume slider: Start loads it from the saved volume, and OnChangeVolume writes it back.
 */
namespace Calretro.Game.Gui
{
    using Inputs.MusicSound;
    using Singleton;
    using UnityEngine;
    using UnityEngine.UI;

    public class UISound : MonoBehaviour
    {
        private Slider slider;

        public void OnChangeVolume()
        {
            SingleDontDestroy<Preferency>.instance.volumeFX = slider.value;
        }
        public void Start()
        {
            slider = GetComponent<Slider>();
            slider.value = SingleDontDestroy<Preferency>.instance.volumeFX;
        }
    }
}
