using Calretro.Game.Gui;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Calretro.Tests
{
    public class MenuTests
    {
        static string Selected() { return EventSystem.current.currentSelectedGameObject.name; }

        public static void Type(KeyCode key)
        {
            Input.Press(key);
            Engine.Frames(3);
            Input.Release(key);
            Engine.Frames(10);
        }

        [Fact]
        public void KeysMoveTheSelectionOpenAMenuAndGoBack()
        {
            World.Menu();
            Engine.Frames(5);
            Assert.Equal("ButtonStart", Selected());
            Type(KeyCode.DownArrow);
            Assert.Equal("ButtonOptions", Selected());
            Type(KeyCode.Return);
            Assert.True(World.Find<Menu>("Canvas/Options").IsOpen);
            Assert.False(World.Find<Menu>("Canvas/MainMenu").IsOpen);
            Assert.Equal("ButtonBack", Selected());
            Type(KeyCode.Escape);
            Assert.True(World.Find<Menu>("Canvas/MainMenu").IsOpen);
            Assert.Equal("ButtonOptions", Selected());
        }

        [Fact]
        public void ALevelChosenInThePickerLoadsThroughTheFadeAndTheLoader()
        {
            World.Menu();
            Engine.Frames(5);
            Type(KeyCode.Return);
            Assert.True(World.Find<Menu>("Canvas/Levels").IsOpen);
            Assert.Equal("level1", Selected());
            Type(KeyCode.Return);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "level_1"));
            Assert.True(Calretro.Game.Fx.FxLoaderView.instance.isShow);
            Engine.RunSeconds(3);
            Assert.False(Calretro.Game.Fx.FxLoaderView.instance.isShow);
        }
    }
}
