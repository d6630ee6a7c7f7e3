/*
 * Steers the main menu with keys and checks which object the EventSystem has selected and which
 * menus are open. It also checks that picking a level loads it behind the loader view.
 */
using Calretro.Game.Gui;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Calretro.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Throws if nothing is selected, because it reads name from a null object.
        /// </summary>
        static string Selected() { return EventSystem.current.currentSelectedGameObject.name; }

        [Fact]
        public void KeysMoveTheSelectionOpenAMenuAndGoBack()
        {
            World.Menu();
            Engine.Frames(5);
            Assert.Equal("ButtonStart", Selected());
            World.Type(KeyCode.DownArrow);
            Assert.Equal("ButtonOptions", Selected());
            World.Type(KeyCode.Return);
            Assert.True(World.Find<Menu>("Canvas/Options").IsOpen);
            Assert.False(World.Find<Menu>("Canvas/MainMenu").IsOpen);
            Assert.Equal("ButtonBack", Selected());
            World.Type(KeyCode.Escape);
            Assert.True(World.Find<Menu>("Canvas/MainMenu").IsOpen);
            // Escape reopens the main menu and gives the selection back to the button that opened
            // Options.
            Assert.Equal("ButtonOptions", Selected());
        }

        [Fact]
        public void ALevelChosenInThePickerLoadsThroughTheFadeAndTheLoader()
        {
            World.Menu();
            Engine.Frames(5);
            World.Type(KeyCode.Return);
            Assert.True(World.Find<Menu>("Canvas/Levels").IsOpen);
            Assert.Equal("level1", Selected());
            World.Type(KeyCode.Return);
            // The picker's button is named level1 while the scene is level_1. The loader view must
            // be shown on arrival and gone within three seconds.
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "level_1"));
            Assert.True(Calretro.Game.Fx.FxLoaderView.instance.isShow);
            Engine.RunSeconds(3);
            Assert.False(Calretro.Game.Fx.FxLoaderView.instance.isShow);
        }
    }
}
