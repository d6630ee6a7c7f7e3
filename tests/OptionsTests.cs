using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void VolumesVSyncAndTouchPadChoiceAreKeptAcrossARestart()
        {
            World.Menu();
            Engine.RunSeconds(2);
            World.Find<Slider>("Canvas/Options/MusicVolume").value = 0.25f;
            World.Find<Slider>("Canvas/Options/SoundVolume").value = 0.5f;
            World.Find<Toggle>("Canvas/Options/AlwaysShowTouchPad").isOn = true;
            World.Find<Button>("Canvas/Options/ButtonVSync").onClick.Invoke();
            Assert.Equal(1, QualitySettings.vSyncCount);

            QualitySettings.vSyncCount = 0;
            World.Restart();
            Assert.Equal(0.25f, World.Find<Slider>("Canvas/Options/MusicVolume").value);
            Assert.Equal(0.5f, World.Find<Slider>("Canvas/Options/SoundVolume").value);
            Assert.True(World.Find<Toggle>("Canvas/Options/AlwaysShowTouchPad").isOn);
            Engine.RunSeconds(2);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal("ON", World.Find<Text>("Canvas/Options/ButtonVSync/Text").text);
        }

        [Fact]
        public void FirstStartSavesTheDefaultVolumes()
        {
            World.Menu();
            Assert.Equal(0.7f, World.Find<Slider>("Canvas/Options/MusicVolume").value);
            World.Restart();
            Assert.Equal(0.7f, World.Find<Slider>("Canvas/Options/SoundVolume").value);
        }
    }
}
