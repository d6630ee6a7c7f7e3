using Calretro.Game.Inputs;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class InputTests
    {
        [Fact]
        public void TheFirstKeyboardProfileReadsItsKeysFromTheControlsDocument()
        {
            World.Menu();
            var keys = InputControl.instance.keyboardFirst;
            Input.Press(KeyCode.Z);
            Input.Press(KeyCode.LeftArrow);
            Assert.True(keys.IsJump);
            Assert.Equal(Vector3.left, keys.HorizontalDirection);
            Assert.True(InputControl.IsKeyJump(InputControl.instance.keyboardAll));
            Input.Release(KeyCode.Z);
            Assert.False(keys.IsJump);
        }

        [Fact]
        public void APluggedPadsButtonsReachTheControllerHandling()
        {
            World.Menu();
            Input.SetJoystickNames("Generic USB Gamepad");
            Engine.RunSeconds(1);
            var handling = InputControl.instance.controlHandling;
            Assert.False(handling.IsButton("A"));
            Input.PressButton("1 button 0");
            Engine.Frame();
            Assert.True(handling.IsButton("A"));
            Assert.True(InputControl.instance.joypad.IsJump);
            Input.SetJoystickNames();
            Engine.RunSeconds(1);
            Assert.False(handling.IsButton("A"));
        }
    }
}
