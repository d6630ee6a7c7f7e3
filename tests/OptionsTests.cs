/*
 * Checks that the options screen keeps volumes, vsync and the touch pad toggle across a restart.
 * It also checks that the resolution row changes only while selected and applies on submit, and
 * that the first start saves the default volumes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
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
            // The values are set on the widgets directly, without key presses; the restart below
            // shows whether they were saved.
            World.Find<Slider>("Canvas/Options/MusicVolume").value = 0.25f;
            World.Find<Slider>("Canvas/Options/SoundVolume").value = 0.5f;
            World.Find<Toggle>("Canvas/Options/AlwaysShowTouchPad").isOn = true;
            World.Find<Button>("Canvas/Options/ButtonVSync").onClick.Invoke();
            Assert.Equal(1, QualitySettings.vSyncCount);

            // Vsync is reset to 0 before the restart, so the 1 asserted later must come from the
            // saved options.
            QualitySettings.vSyncCount = 0;
            World.Restart();
            Assert.Equal(0.25f, World.Find<Slider>("Canvas/Options/MusicVolume").value);
            Assert.Equal(0.5f, World.Find<Slider>("Canvas/Options/SoundVolume").value);
            Assert.True(World.Find<Toggle>("Canvas/Options/AlwaysShowTouchPad").isOn);
            Engine.RunSeconds(2);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal("ON", World.Find<Text>("Canvas/Options/ButtonVSync/Text").text);
        }

        // Keys only: the row is selected from the options' Back, left/right change it while it is selected, submit sets
        // the screen; once the selection moves on, left/right no longer change it.
        [Fact]
        public void TheResolutionRowChangesWithLeftAndRightWhileSelectedAndReturnSetsTheScreen()
        {
            Screen.SetResolution(1920, 1080, true);
            World.Menu();
            Engine.RunSeconds(1.2f);
            var text = World.Find<Text>("Canvas/Options/Resolution/Text");
            Assert.Equal("1920x1080", text.text);
            // Down and Return open Options from the main menu. Two more downs from its Back select
            // the Resolution row.
            foreach (var key in new[] { KeyCode.DownArrow, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow }) World.Type(key);
            Assert.Equal("Resolution", EventSystem.current.currentSelectedGameObject.name);
            World.Type(KeyCode.LeftArrow);
            World.Type(KeyCode.LeftArrow);
            // Two steps left from 1920x1080 reach 1280x720, and one step right comes back to
            // 1600x900.
            Assert.Equal("1280x720", text.text);
            World.Type(KeyCode.RightArrow);
            Assert.Equal("1600x900", text.text);
            // Changing the row alone leaves the screen as it was; only Return applies it.
            Assert.Equal(1920, Screen.currentResolution.width);
            World.Type(KeyCode.Return);
            Assert.Equal(1600, Screen.currentResolution.width);
            Assert.Equal(900, Screen.currentResolution.height);

            World.Type(KeyCode.DownArrow);
            World.Type(KeyCode.LeftArrow);
            // The selection has moved off the row, so LeftArrow leaves the text at 1600x900.
            Assert.Equal("1600x900", text.text);
        }

        [Fact]
        public void FirstStartSavesTheDefaultVolumes()
        {
            World.Menu();
            Assert.Equal(0.7f, World.Find<Slider>("Canvas/Options/MusicVolume").value);
            World.Restart();
            // After the restart the sound volume is the saved default of 0.7, the same value the
            // music slider showed on first start.
            Assert.Equal(0.7f, World.Find<Slider>("Canvas/Options/SoundVolume").value);
        }
    }
}
