/*
 * Start tests cover what launch shows: labels and dialog text picked by system language, pads
 * following the joystick list, the fullscreen option, the example program's parsing of axis input,
 * and the loader covering a scene change.
 */
using Calretro.Game.ControlPad;
using Calretro.Game.ControlPad.Pads;
using Calretro.Game.Fx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    public class StartTests
    {
        [Fact]
        public void LabelsShowTheSystemLanguageTextFromTheShippedLanguages()
        {
            World.Fresh();
            // The language is set before the scene loads, since the labels are expected to be
            // translated as it loads.
            Application.systemLanguage = SystemLanguage.Polish;
            Engine.LoadScene("menu_main");
            Engine.Frames(2);
            Assert.Equal("Rozpocznij kampanię", World.Find<Text>("Canvas/MainMenu/ButtonStart/Text").text);
            Assert.Equal("Wyjście", World.Find<Text>("Canvas/MainMenu/ButtonExit/Text").text);
        }

        [Fact]
        public void ALevelsDialogTypesItsTextInTheSystemLanguageThenHides()
        {
            World.Fresh();
            Application.systemLanguage = SystemLanguage.Polish;
            Engine.LoadScene("level_1");
            var box = World.Find<Text>("HUD/UIDialog/dialogbox/textbox");
            // The dialog types its text over time, so the first word appears alone before the
            // whole line, and only then does the box animate out.
            Assert.True(Engine.RunUntil(() => box.text == "Gorące"));
            Assert.True(Engine.RunUntil(() => box.text == "Gorące spluwy !"));
            Assert.True(Engine.RunUntil(() => World.Find<Animator>("HUD/UIDialog/dialogbox").GetCurrentAnimatorStateInfo(0).IsName("Dialog_out")));
        }

        [Fact]
        public void ALabelWithoutTranslationKeepsItsText()
        {
            World.Fresh();
            Application.systemLanguage = SystemLanguage.German;
            Engine.LoadScene("menu_main");
            Engine.Frames(2);
            // German has no shipped translation, so the label keeps the text it was built with.
            Assert.Equal("Start", World.Find<Text>("Canvas/MainMenu/ButtonStart/Text").text);
        }

        [Fact]
        public void PadsNamedByTheJoystickListArePluggedAndUnplugged()
        {
            World.Menu();
            ControlBase added = null, removed = null;
            ControlPadManager.instance.evtNewControl += c => added = c;
            ControlPadManager.instance.evtRemoveControl += c => removed = c;
            // Plugging is driven only by the reported joystick names; a second later the pad is
            // counted and is the same object the event handed over.
            Input.SetJoystickNames("SteelSeries FREE");
            Engine.RunSeconds(1);
            Assert.Equal(1, ControlPadManager.instance.controllsCount);
            Assert.Same(added, ControlPadManager.instance[0]);
            // An empty list removes it, and the removal event must pass the very pad that was
            // added.
            Input.SetJoystickNames();
            Engine.RunSeconds(1);
            Assert.Equal(0, ControlPadManager.instance.controllsCount);
            Assert.Same(added, removed);
        }

        [Fact]
        public void FullscreenOptionChangesTheScreen()
        {
            World.Menu();
            Screen.fullScreen = true;
            Engine.RunSeconds(1.2f);
            World.Find<Button>("Canvas/Options/ButtonFullscreen").onClick.Invoke();
            // The screen mode flips at once on click, but the label is expected to read OFF only
            // after a further delay.
            Assert.False(Screen.fullScreen);
            Engine.RunSeconds(1.2f);
            Assert.Equal("OFF", World.Find<Text>("Canvas/Options/ButtonFullscreen/Text").text);
        }

        [Fact]
        public void AnIllFormedAxisValueIsReportedAsAnUnknownInput()
        {
            World.Fresh();
            var output = new System.IO.StringWriter();
            var stdout = System.Console.Out;
            var stdin = System.Console.In;
            System.Console.SetOut(output);
            // Tokens are split by spaces: a lone dot, a value with two dots and an axis index too
            // large for a 32-bit int are each rejected, a valid negative value is echoed, and quit
            // ends the input.
            System.Console.SetIn(new System.IO.StringReader("Joy1X=. Joy1X=1.2.3 Joy1Axis99999999999=1 Joy1X=-0.5 quit\n"));
            try { Calretro.Example.Program.Main(new string[0]); }
            finally { System.Console.SetOut(stdout); System.Console.SetIn(stdin); }
            Assert.Contains("? unknown input Joy1X=.", output.ToString());
            Assert.Contains("? unknown input Joy1X=1.2.3", output.ToString());
            Assert.Contains("? unknown input Joy1Axis99999999999=1", output.ToString());
            Assert.Contains("> Joy1X=-0.5", output.ToString());
        }

        [Fact]
        public void TheLoaderShowsUntilTheNewLevelHasFadedIn()
        {
            World.Menu();
            GameObject fade = null;
            Engine.RegisterScene("level_1", () =>
            {
                fade = new GameObject("fade") { tag = "fade_start" };
                // The fade object idles until its start bool turns true, then moves to Fade_start;
                // the loader must stay shown through two idle seconds and hide only after that.
                fade.AddComponent<Animator>().SetStateTable("Idle", ("start", true, "Fade_start"));
            });
            FxLoaderView.LoadScene("level_1");
            Engine.Frame();
            Assert.Equal("level_1", Application.loadedLevelName);
            Assert.True(FxLoaderView.instance.isShow);
            Engine.RunSeconds(2);
            Assert.True(FxLoaderView.instance.isShow);
            fade.GetComponent<Animator>().SetBool("start", true);
            Engine.RunSeconds(2);
            Assert.False(FxLoaderView.instance.isShow);
        }
    }
}
