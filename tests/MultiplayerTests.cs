/*
 * Plays versus and co-op sessions from the main menu with several keyboard profiles, each named by
 * its jump key (Z, F, N), and one pad. OpenMenu leads into Choose, which leads into Versus, which
 * ends in mp_arena and returns the Guys in player-number order. Kill delivers a deathtouch hit
 * credited to a killer. The tests read kills, deaths, badges and saved options or points from the
 * GUI managers and XML documents.
 */
using System.Linq;
using Calretro.Game.Gui.CoOp;
using Calretro.Game.Gui.Multiplayer;
using Calretro.Game.Gui.Multiplayer.ModeOptions;
using Calretro.Game.Gui.Multiplayer.ModeOptions.XML;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Hit;
using Calretro.Game.Units.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Calretro.Tests.World;

namespace Calretro.Tests
{
    public class MultiplayerTests
    {
        /// <summary>
        /// Sorted by player number, so index 0 is player one whatever order FindObjectsOfType
        /// returns.
        /// </summary>
        static Guy[] Players() { return Object.FindObjectsOfType<Guy>().OrderBy(g => g.mgMultiContainer.playerNumber).ToArray(); }

        /// <summary>
        /// GameObject.Find only finds active objects, so a missing path and a hidden one both give
        /// false.
        /// </summary>
        static bool Active(string path) { var go = GameObject.Find(path); return go != null && go.activeInHierarchy; }

        // From the main menu's button (DownArrow times) into its menu, with no button selected.
        static void OpenMenu(int down)
        {
            World.Menu();
            Engine.Frames(5);
            // The tests press three times for the versus menu and four times for co-op.
            for (int i = 0; i < down; i++) Type(KeyCode.DownArrow);
            Type(KeyCode.Return);
        }

        // The keyboard profiles of these jump keys join the versus menu and each picks its first free character.
        static void Choose(params KeyCode[] jumps)
        {
            OpenMenu(3);
            // Every profile joins before any of them picks, so the picks go in join order.
            foreach (var k in jumps) Type(k);
            foreach (var k in jumps) Type(k);
        }

        static Guy[] Versus(params KeyCode[] jumps)
        {
            Choose(jumps);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_multiplayer_stage"));
            Engine.Frames(5);
            // On the stage screen, a first Z and then a second Z twenty frames later start the
            // match in mp_arena.
            Type(KeyCode.Z);
            Engine.Frames(20);
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "mp_arena"));
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == jumps.Length));
            Engine.Frames(5);
            return Players();
        }

        // A hit that kills at once, sent as a knife or a bullet of the killer sends it.
        static void Kill(Guy killer, Guy victim)
        {
            // The tests expect this hit to count as a kill for the killer's slot in GUIMPManager,
            // which the parent sender sets.
            victim.SendMessage("OnHit", new HitMessage(Vector2.right, victim.transform.position, 1, killer.gameObject, 1, HitType.Deathtouch)
                .SetParentSender(killer.gameObject));
        }

        // ... and waits for it to be back (in versus) and no longer blinking
        static void KillAndWait(Guy killer, Guy victim)
        {
            Kill(killer, victim);
            // Each call waits for the respawn so the next Kill lands on a living, non-blinking
            // player. The tests count one kill per call.
            Assert.True(Engine.RunUntil(() => !victim.isDie && !victim.isBlinking));
        }

        [Fact]
        public void VersusTwoKeyboardsChooseCountDownPlayAndTheWinIsKept()
        {
            var guys = Versus(KeyCode.Z, KeyCode.F);
            Assert.Equal(new[] { 0, 1 }, guys.Select(g => g.id));
            Assert.True(Active("GUIMP/UIMP_P1") && Active("GUIMP/UIMP_P2") && !Active("GUIMP/UIMP_P3"));
            // the first stabs the second with the knife (no gun in hand), then wins by kills
            guys[0].transform.position = guys[1].transform.position + Vector3.left;
            guys[0].Direction = Vector3.right;
            Engine.Frames(2);
            Type(KeyCode.X);
            Assert.True(Engine.RunUntil(() => guys[1].isDie, 100));
            Assert.Equal(1, GUIMPManager.instance[0].killsCounter);
            Assert.Equal(1, GUIMPManager.instance[1].deathCounter);
            Assert.True(Engine.RunUntil(() => !guys[1].isDie && !guys[1].isBlinking));
            // The knife kill plus four more makes five, the number the end screen shows as P1's
            // kills and P2's deaths.
            for (int i = 0; i < 4; i++) KillAndWait(guys[0], guys[1]);
            Assert.True(Engine.RunUntil(() => Active("GUIMP/UIMP_DM_End/Players/P1/badge_win")));
            Assert.Equal("5", World.Find<Text>("GUIMP/UIMP_DM_End/Players/P1/counter_left/stat_kill").text);
            Assert.Equal("5", World.Find<Text>("GUIMP/UIMP_DM_End/Players/P2/counter_right/stat_death").text);
            // exit: back to the stage, where the level shows Red's win
            Engine.RunSeconds(2);
            // After two seconds on the end screen, DownArrow then Z chooses the exit back to the
            // stage screen.
            Type(KeyCode.DownArrow);
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_multiplayer_stage"));
            Engine.Frames(2);
            Assert.Equal("1", World.Find<Text>("Canvas/Stage/Statistics/Points/Red wins").text);
        }

        [Fact]
        public void CoOpTwoJoinPlayTheFirstLevelAndTakeTheCashToTheNext()
        {
            OpenMenu(4);
            Type(KeyCode.Z);
            Type(KeyCode.F);
            var players = World.Find<CoOpPlayers>("Canvas/CoOp/Panel/Players");
            Assert.Equal(2, players.countSelected);
            Assert.NotEqual(players.players[0].instanceID, players.players[1].instanceID);
            // coop_2 starts locked; it is the level loaded after the first one is finished.
            Assert.True(Active("Canvas/CoOp/Panel/Levels/scrolled/coop_2/level_name_locked"));
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "coop_1"));
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == 2));
            Engine.Frames(5);
            var guys = Players();
            Assert.True(Active("GUI_CoOp/UICO_P1") && Active("GUI_CoOp/UICO_P2") && !Active("GUI_CoOp/UICO_P3"));
            // a coin of the cloner's points: the shared cash
            guys[1].transform.position = new Vector2(3, 0.6f);
            Assert.True(Engine.RunUntil(() => World.Find<Text>("GUI_CoOp/UI_Cash/_count").text == "5"));
            // With the first player at x 12 and Z pressed, coop_2 loads, and its HUD must show the
            // same cash of 5.
            guys[0].transform.position = new Vector2(12, 0.6f);
            Engine.RunSeconds(1);
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "coop_2"));
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == 2));
            Engine.Frames(5);
            Assert.Equal("5", World.Find<Text>("GUI_CoOp/UI_Cash/_count").text);
        }

        [Fact]
        public void TheWinnerHasMostKillsThenFewestDeathsElseADraw()
        {
            Versus(KeyCode.Z, KeyCode.F, KeyCode.N);
            // Row 1 has kills 1, 3, 2, so P2 wins alone. In row 2, P1 and P2 tie at 3 kills, and
            // P2 wins with fewer deaths (1 against 2). In row 3, P1 and P3 tie at 3 kills and 1
            // death, so both get the draw badge.
            foreach (var (kills, deaths, badge) in new[] {
                (new[] { 1, 3, 2 }, new[] { 0, 0, 0 }, new[] { "normal", "win", "normal" }),
                (new[] { 3, 3, 1 }, new[] { 2, 1, 0 }, new[] { "normal", "win", "normal" }),
                (new[] { 3, 1, 3 }, new[] { 1, 0, 1 }, new[] { "draw", "normal", "draw" }) })
            {
                // The counters are written straight into the three slots and OnShowWinner is
                // called, without playing the match.
                for (int i = 0; i < 3; i++) { GUIMPManager.instance[i].killsCounter = kills[i]; GUIMPManager.instance[i].deathCounter = deaths[i]; }
                GUIMPManager.instance.OnShowWinner();
                Engine.Frames(5);
                for (int i = 0; i < 3; i++)
                {
                    string unit = "GUIMP/UIMP_DM_End/Players/P" + (i + 1) + "/";
                    Assert.Equal(badge[i], Active(unit + "badge_win") ? "win" : Active(unit + "badge_draw") ? "draw" : "normal");
                }
                // rematch: the level again, with the same players
                Calretro.Game.Fx.FxLoaderView.LoadScene(Application.loadedLevelName);
                Engine.Frames(1);
                Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == 3));
                Engine.Frames(5);
            }
            // The second player won rows 1 and 2 and row 3 was a draw, so mp_arena's saved points
            // give it 2 wins.
            Assert.Equal("2", Calretro.Game.Gui.Multiplayer.PointsCount.XML.Points.Load().GetLevel("mp_arena").GetPlayer(1).winners.ToString());
        }

        [Fact]
        public void KillsToWinComeFromTheSavedOptions()
        {
            Choose(KeyCode.Z, KeyCode.F);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_multiplayer_stage"));
            Engine.Frames(5);
            Type(KeyCode.DownArrow);
            // DownArrow on the stage screen moves to the race mode and hides the first mode;
            // UpArrow goes back to it.
            Assert.True(Active("Canvas/Stage/Modes/m_2/mp_race") && !Active("Canvas/Stage/Modes/m_1"));
            Type(KeyCode.UpArrow);
            // the options of the level: from "go" up to "best of", 5 -> 10 -> 3, down to "go"
            Type(KeyCode.Z);
            Engine.Frames(20);
            Type(KeyCode.UpArrow);
            Type(KeyCode.UpArrow);
            Type(KeyCode.Z);
            Type(KeyCode.Z);
            // The choice of 3 is already saved in the modes document before the match starts.
            Assert.Equal(3, Modesdoc.Load().GetMode(MatchTypes.death).bestOff);
            Type(KeyCode.DownArrow);
            Type(KeyCode.DownArrow);
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == 2));
            Engine.Frames(5);
            var guys = Players();
            // The match takes its kills-to-win from the saved option.
            Assert.Equal(3, UnlockKnifeAndGrenade.instance.killToWin);
            for (int i = 0; i < 2; i++) KillAndWait(guys[1], guys[0]);
            // Two kills by the second player leave it below the limit. The third sets isKillsMax
            // at once and leads to its win badge.
            Assert.False(GUIMPManager.instance[1].isKillsMax);
            Kill(guys[1], guys[0]);
            Assert.True(GUIMPManager.instance[1].isKillsMax);
            Assert.True(Engine.RunUntil(() => Active("GUIMP/UIMP_DM_End/Players/P2/badge_win")));
        }

        [Fact]
        public void APlayerLeavingTheChooserStopsTheCountdownAndFreesItsCharacter()
        {
            Choose(KeyCode.Z, KeyCode.F);
            var second = World.Find<UIPlayerChoose>("Canvas/Versus/Players/P2");
            Assert.True(second.isDone);
            Assert.True(World.Find<Countdown>("Canvas/Versus/a2_back_down/counter").isActive);
            // its fire key takes the pick back, then leaves the slot
            Type(KeyCode.G);
            Assert.False(second.isDone);
            Assert.False(World.Find<Countdown>("Canvas/Versus/a2_back_down/counter").isActive);
            Type(KeyCode.G);
            Assert.False(second.isActive);
            // a third keyboard takes the free slot and can pick the character the second had
            Type(KeyCode.N);
            Assert.True(second.isActive);
            Type(KeyCode.N);
            // The third profile lands in the freed P2 slot and picks character 1, the one the
            // second player held, because it is free again.
            Assert.Equal(1, second.container.instanceID);
            // With two picks again, the countdown resumes and leads to the stage screen.
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_multiplayer_stage"));
        }

        [Fact]
        public void APadUnpluggedInAMatchLeavesItsPlayerStillUntilItIsBack()
        {
            OpenMenu(3);
            Input.SetJoystickNames("Generic USB Gamepad");
            Engine.Frames(5);
            // Z and button 0 each join one player. The second round, ten frames later, makes each
            // of them pick.
            Type(KeyCode.Z);
            Input.PressButton("1 button 0");
            Engine.Frames(3);
            Input.ReleaseButton("1 button 0");
            Engine.Frames(10);
            Type(KeyCode.Z);
            Input.PressButton("1 button 0");
            Engine.Frames(3);
            Input.ReleaseButton("1 button 0");
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_multiplayer_stage"));
            Engine.Frames(5);
            Type(KeyCode.Z);
            Engine.Frames(20);
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == 2));
            Engine.Frames(5);
            var pad = Players()[1];
            Input.SetJoystickNames();
            // With the pad unplugged, holding its X axis fully right for a second must leave the
            // Guy where it was, to two decimals.
            Engine.RunSeconds(1);
            float x = pad.transform.position.x;
            Input.SetAxis("1 X axis", 1f);
            Engine.RunSeconds(1);
            Assert.Equal(x, pad.transform.position.x, 2);
            // Plugging the pad back in while the axis stays at 1 must move the Guy more than half
            // a unit right within a second.
            Input.SetJoystickNames("Generic USB Gamepad");
            Engine.RunSeconds(1);
            Assert.True(pad.transform.position.x > x + 0.5f);
        }

        [Fact]
        public void CoOpResurrectionRevivesTheFirstDeadPlayer()
        {
            OpenMenu(4);
            Type(KeyCode.Z);
            Type(KeyCode.F);
            Type(KeyCode.N);
            Type(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Object.FindObjectsOfType<Guy>().Length == 3));
            Engine.Frames(5);
            var guys = Players();
            // The third player dies first, then the first; the second survives.
            Kill(guys[1], guys[2]);
            Kill(guys[1], guys[0]);
            // the living one takes a resurrection pod and holds down
            guys[1].transform.position = new Vector2(0, 0.6f);
            Assert.True(Engine.RunUntil(() => guys[1].mgResurrect.isLoaded));
            Input.Press(KeyCode.S);
            // The revive reaches the player who died first, guys[2], within 300 steps. The
            // lower-numbered guys[0] stays dead.
            Assert.True(Engine.RunUntil(() => !guys[2].isDie, 300));
            Input.Release(KeyCode.S);
            Assert.True(guys[0].isDie);
        }
    }
}
