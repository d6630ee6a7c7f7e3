/*
 * Drives the input layer with simulated keys, joystick names and buttons, then checks what the
 * keyboard profiles, the pad profile and the controller handling report. Each test starts from
 * World.Menu(). The remap test edits the controls document on disk and writes the original text
 * back in its finally block.
 */
using System.IO;
using Calretro.Game;
using Calretro.Game.Gui;
using Calretro.Game.Inputs;
using Calretro.Game.Singleton;
using UnityEngine.EventSystems;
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
            // keyboardAll is expected to report jump while a key of the first profile is held.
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
            // Button 0 of joystick 1 is read as "A" only after a frame. Button 1 below is read as
            // back at once, with no frame in between.
            Input.PressButton("1 button 0");
            Engine.Frame();
            Assert.True(handling.IsButton("A"));
            Assert.True(InputControl.instance.joypad.IsJump);
            Assert.False(InputControl.instance.joypad.IsBackPressDown);
            Input.PressButton("1 button 1");
            Assert.True(InputControl.instance.joypad.IsBackPressDown);
            // Once no joystick names are set, one second is enough for the handling to drop the
            // pad and report "A" as up again.
            Input.SetJoystickNames();
            Engine.RunSeconds(1);
            Assert.False(handling.IsButton("A"));
        }

        [Fact]
        public void ARemappedKeySwapsWithTheKeyThatHeldItAndIsSavedInTheControlsDocument()
        {
            // The file's text is kept so the finally block can write it back; without that, the
            // remap would carry into later tests.
            string doc = Utils.streamAssets + InputControl.DATA_MAP;
            string shipped = File.ReadAllText(doc);
            try
            {
                World.Menu();
                SingleTemp<MenuManager>.instance.ShowMenu(World.Find<Menu>("Canvas/Controls"));
                Engine.Frames(5);
                EventSystem.current.SetSelectedGameObject(GameObject.Find("Canvas/Controls/Key1/Input_UP"));
                World.Type(KeyCode.Return);
                World.Type(KeyCode.Z);
                World.Type(KeyCode.Escape);
                // The restart reloads the bindings from the document. Up now has Z, and jump,
                // which held Z, has taken the old UpArrow, so the two keys have swapped.
                World.Restart();
                Assert.Equal(KeyCode.Z, InputControl.instance.keyboardFirst.KeyUp);
                Assert.Equal(KeyCode.UpArrow, InputControl.instance.keyboardFirst.KeyJump);
            }
            finally { File.WriteAllText(doc, shipped); }
        }
    }
}
