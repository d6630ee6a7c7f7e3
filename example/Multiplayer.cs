// The multiplayer scenes: in menu_main the versus and co-op menus where each player's device joins and picks a
// character; "menu_multiplayer_stage" with the versus modes, levels, match options and win statistics; the versus
// levels (match HUD and winner screen) and the co-op levels (co-op HUD, cloner pickups, exit to the next level).
using Calretro.Game;
using Calretro.Game.Cloner;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Gui.CoOp;
using Calretro.Game.Gui.MobileGUI.MainMenu.CentralOptions;
using Calretro.Game.Gui.Multiplayer;
using Calretro.Game.Gui.Multiplayer.ModeOptions;
using Calretro.Game.Gui.Multiplayer.PointsCount;
using Calretro.Game.Gui.MultiScene;
using Calretro.Game.Gui.MultiScene.Winner;
using Calretro.Game.Respawn;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.CollectGift;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Grenades;
using Calretro.Game.Units.Player.Helmet;
using Calretro.Game.Units.Player.Resurrect;
using Calretro.Game.Units.Teleports;
using UnityEngine;
using UnityEngine.UI;
using CoOpHUD = Calretro.Game.GUI.CoOp.GameUI.UIPlayersManager;
using CoOpUnit = Calretro.Game.GUI.CoOp.GameUI.UIUnitPlayer;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// An index into this array is the character id. It names the per-character labels (0..3),
        /// sets the stats columns' playerId and becomes the player id in MultiLevel, and the
        /// array's length sets how many of each are built.
        /// </summary>
        public static readonly string[] Characters = { "Red", "Blue", "Green", "Yellow" };

        static void RegisterMultiplayer()
        {
            // Each scene name maps to its builder. The co-op chain is coop_1 → coop_2 → menu_main,
            // each level being handed its successor here.
            Engine.RegisterScene("menu_multiplayer_stage", MultiplayerStage);
            Engine.RegisterScene("mp_arena", () => VersusLevel(MatchTypes.death));
            Engine.RegisterScene("mp_race", () => VersusLevel(MatchTypes.race));
            Engine.RegisterScene("coop_1", () => CoOpLevel("coop_2"));
            Engine.RegisterScene("coop_2", () => CoOpLevel("menu_main"));
        }

        // The main menu's buttons to versus and co-op: each opens its menu with no button selected, as the players'
        // own devices drive these menus.
        static void MultiplayerButtons(Transform main, Transform canvas, CentralOptions central, MenuManager menus)
        {
            var versus = VersusMenu(canvas);
            var toVersus = ButtonWith("ButtonVersus", main, "Versus");
            // The two listeners run in the order added: the menu opens first, then the selection
            // is cleared.
            toVersus.onClick.AddListener(() => central.OnButtonOptions(versus));
            toVersus.onClick.AddListener(() => menus.SelectedButton(null));
            var coOp = CoOpMenu(canvas);
            var toCoOp = ButtonWith("ButtonCoOp", main, "Co-op");
            toCoOp.onClick.AddListener(() => central.OnButtonOptions(coOp));
            toCoOp.onClick.AddListener(() => menus.SelectedButton(null));
        }

        /// <summary>
        /// Returns the same object, so a call can wrap a builder, as in
        /// Hidden(Label(...).gameObject).
        /// </summary>
        static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }

        // Four player slots: a device joins with its jump, picks a character with left/right and jump; the countdown
        // runs while two or more have picked and all who joined are done.
        static Menu VersusMenu(Transform canvas)
        {
            var menu = MenuPanel("Versus", canvas);
            var players = Obj("Players", menu.transform, typeof(RectTransform));
            for (int p = 0; p < 4; p++)
            {
                // Slots are named P1..P4 while playerIndex runs 0..3. Each slot has a "choose"
                // child with one visible label per character and a hidden "selected" child with
                // matching labels, both named by character index.
                var slot = Obj("P" + (p + 1), players.transform, typeof(RectTransform));
                var choose = Obj("choose", slot.transform, typeof(RectTransform)).transform;
                var selected = Hidden(Obj("selected", slot.transform, typeof(RectTransform))).transform;
                for (int c = 0; c < Characters.Length; c++)
                {
                    Label(c.ToString(), choose, "P" + (p + 1) + " < " + Characters[c] + " >");
                    Hidden(Label(c.ToString(), selected, "P" + (p + 1) + " plays " + Characters[c]).gameObject);
                }
                Hidden(Obj("arrowL", slot.transform, typeof(RectTransform), typeof(Image)));
                Hidden(Obj("arrowR", slot.transform, typeof(RectTransform), typeof(Image)));
                slot.AddComponent<UIPlayerChoose>().playerIndex = p;
            }
            // The full name picks the multiplayer-menu UIPlayersManager, since CoOpHUD aliases a
            // different class of the same name. The manager is given the menu panel's Animator.
            players.AddComponent<Calretro.Game.Gui.Multiplayer.UIPlayersManager>().panelMenu = menu.GetComponent<Animator>();
            var counter = Obj("counter", Obj("a2_back_down", menu.transform, typeof(RectTransform)).transform, typeof(RectTransform));
            // Each label is named by the counter's child count before it is added. So "Go!" is
            // named "0", and "1", "2", "3" get the names "1", "2", "3": a name equals the number
            // shown except for "Go!".
            foreach (var n in new[] { "Go!", "1", "2", "3" })
                Label(counter.transform.childCount.ToString(), counter.transform, n);
            counter.AddComponent<Countdown>();
            return menu;
        }

        // Four slots filled in turn by the devices that press jump (a random character each), and the co-op levels:
        // a level is open once the one above it is completed.
        static Menu CoOpMenu(Transform canvas)
        {
            var menu = MenuPanel("CoOp", canvas);
            var panel = Obj("Panel", menu.transform, typeof(RectTransform)).transform;
            var players = Obj("Players", panel, typeof(RectTransform));
            // The slots form a chain: each slot's nextSelect is the one after it (P1→P2→P3→P4),
            // and P4's stays unset.
            CoOpPlayerSelected previous = null;
            for (int p = 0; p < 4; p++)
            {
                var slot = Obj("P" + (p + 1), players.transform, typeof(RectTransform));
                for (int c = 0; c < Characters.Length; c++)
                    Hidden(Label(c.ToString(), slot.transform, "P" + (p + 1) + " plays " + Characters[c]).gameObject);
                var selected = slot.AddComponent<CoOpPlayerSelected>();
                selected.playerNumber = p;
                if (previous != null) previous.nextSelect = selected;
                previous = selected;
            }
            players.AddComponent<CoOpPlayers>();
            var levels = Obj("Levels", panel, typeof(RectTransform));
            var scrolled = Obj("scrolled", levels.transform, typeof(RectTransform)).transform;
            CoOpLevelSelect above = null;
            // Each level entry gets a shown title, a plain title and a hidden "completed" label.
            // Every level after the first also gets a hidden "level_name_locked" label; the first
            // has no level above it.
            foreach (var level in new[] { "coop_1", "coop_2" })
            {
                var unit = Obj(level, scrolled, typeof(RectTransform));
                Label("level_name", unit.transform, "> " + level + " <");
                Label("level_name_no", unit.transform, level);
                var details = Obj("details", unit.transform, typeof(RectTransform));
                Hidden(Label("completed", details.transform, level + " completed").gameObject);
                if (above != null) Hidden(Label("level_name_locked", unit.transform, level + " locked").gameObject);
                var select = unit.AddComponent<CoOpLevelSelect>();
                // levelName and levelNameFinish are both the scene name, and nextLevel links
                // coop_1 to coop_2.
                select.levelName = select.levelNameFinish = level;
                if (above != null) above.nextLevel = select;
                above = select;
            }
            levels.AddComponent<CoOpLevels>();
            return menu;
        }

        // Versus after the players have picked: up/down choose the mode, left/right its level (with each character's
        // wins on it), jump opens the match options; "go" starts the match, Escape goes back to menu_main.
        static void MultiplayerStage()
        {
            var canvas = Obj("Canvas", null, typeof(RectTransform), typeof(Canvas)).transform;
            // The menu fade starts off and switches on when "start" is true.
            Obj("FADE_IN_menu", canvas, typeof(Animator)).GetComponent<Animator>()
                .SetStateTable("fade_in_menu_off", ("start", true, "fade_in_menu_on"));
            var stage = Obj("Stage", canvas, typeof(RectTransform)).transform;
            var levels = Obj("Levels", stage, typeof(RectTransform)).transform;
            Obj("arrow_left", levels, typeof(RectTransform), typeof(Image));
            Obj("arrow_right", levels, typeof(RectTransform), typeof(Image));
            var modes = Obj("Modes", stage, typeof(RectTransform));
            Obj("arrow_up", modes.transform, typeof(RectTransform), typeof(Image));
            Obj("arrow_down", modes.transform, typeof(RectTransform), typeof(Image));
            // Each mode lists its levels. Race starts hidden, so Deathmatch is the mode shown
            // first.
            ModeLevels(modes.transform, "m_1", MatchTypes.death, "Deathmatch", "mp_arena");
            Hidden(ModeLevels(modes.transform, "m_2", MatchTypes.race, "Race", "mp_race"));
            modes.AddComponent<UIMode>();

            var options = Obj("ModeOptions", stage, typeof(RectTransform), typeof(Animator));
            var anim = options.GetComponent<Animator>();
            // Opening and closing each take 0.3 s before settling in Mode_Options_show or
            // Mode_Options_Idle.
            anim.SetStateTable("Mode_Options_Idle", ("showMode", true, "Mode_Options_open"), ("showMode", false, "Mode_Options_close"));
            anim.AddTimedTransition("Mode_Options_open", 0.3f, "Mode_Options_show");
            anim.AddTimedTransition("Mode_Options_close", 0.3f, "Mode_Options_Idle");
            // One set of option rows per mode, each under an object named after the enum value.
            MatchOptions(options.transform, MatchTypes.death);
            MatchOptions(options.transform, MatchTypes.race);
            options.AddComponent<UIModeOptions>();

            // The wins of each character on the level shown, as columns and numbers.
            var stats = Obj("Statistics", stage, typeof(RectTransform));
            // The top border is raised 100 above the statistics' origin.
            Obj("border top", stats.transform, typeof(RectTransform)).transform.localPosition = new Vector3(0, 100, 0);
            Obj("border down", stats.transform, typeof(RectTransform));
            var points = Obj("Points", stats.transform, typeof(RectTransform)).transform;
            for (int i = 0; i < Characters.Length; i++)
            {
                // Each character gets one column, with playerId equal to its index, and one
                // "<name> wins" label starting at "0".
                Obj("column " + Characters[i], stats.transform, typeof(RectTransform)).AddComponent<ColumnView>().playerId = i;
                Label(Characters[i] + " wins", points, "0");
            }
            stats.AddComponent<PointsOnLevel>();
        }

        static GameObject ModeLevels(Transform modes, string name, MatchTypes type, string title, params string[] levels)
        {
            var mode = Obj(name, modes, typeof(RectTransform));
            Label("title", mode.transform, title);
            // views[i] holds the hidden label for levels[i], so UIModeLevels.levels keeps the
            // order of the scene names passed in. For example, m_1 gets the single view
            // "Deathmatch: mp_arena".
            var views = new GameObject[levels.Length];
            for (int i = 0; i < levels.Length; i++)
                views[i] = Hidden(Label(levels[i], mode.transform, title + ": " + levels[i]).gameObject);
            var unit = mode.AddComponent<UIModeLevels>();
            unit.type = type;
            unit.levels = views;
            return mode;
        }

        // The rows of a match's options (their values are the children's names) and its "go".
        static void MatchOptions(Transform options, MatchTypes type)
        {
            var match = Obj(type.ToString(), options, typeof(RectTransform));
            // Three rows, named "1" to "3" for knife, bestOff and grenade. Each value label's text
            // joins the enum name, the row key and the value, for example "death bestOff: 5".
            var rows = new[] { ("knife", new[] { "True", "False" }), ("bestOff", new[] { "3", "5", "10" }), ("grenade", new[] { "True", "False" }) };
            for (int i = 0; i < rows.Length; i++)
            {
                var row = Obj((i + 1).ToString(), match.transform, typeof(RectTransform), typeof(Image));
                foreach (var value in rows[i].Item2)
                    Label(value, row.transform, type + " " + rows[i].Item1 + ": " + value);
                // nameMode is the row key; the "go" unit below uses the key "go".
                row.AddComponent<UIModeUnit>().nameMode = rows[i].Item1;
            }
            var go = Obj("go", match.transform, typeof(RectTransform), typeof(Image));
            Label("go", go.transform, type + ": go");
            go.AddComponent<UIModeUnit>().nameMode = "go";
            match.AddComponent<UIModeMatch>().type = type;
        }

        // What every multiplayer level holds: the fade the loader waits for, the pool, the ground, and Respawn with
        // its points and the player prefab of each character (its id is the character's).
        static void MultiLevel(bool coOp, params float[] points)
        {
            // FadeStart runs before Stage, and Stage must run before the players are built, since
            // their prefabs go under the prefabs object.
            FadeStart();
            Stage();
            // The ground is 30 wide, centred at 0, so it covers -15..15. The walls at ±15.5 put
            // their inner faces at ±15.
            Block("ground", new Vector2(0, -0.5f), new Vector2(30, 1));
            Block("wall_left", new Vector2(-15.5f, 5), new Vector2(1, 10));
            Block("wall_right", new Vector2(15.5f, 5), new Vector2(1, 10));

            var respawn = Obj("Respawn", null, typeof(Respawn)).GetComponent<Respawn>();
            respawn.isCoOp = coOp;
            foreach (var x in points)
            {
                var point = Obj("point", respawn.transform, typeof(RespawnPoint));
                point.transform.position = new Vector2(x, 0.6f);
                // A point left of centre faces right and any other faces left. For example, -6
                // faces right and 6 faces left; a point at 0 would face left.
                point.GetComponent<RespawnPoint>().direction = x < 0 ? Vector3.right : Vector3.left;
            }
            respawn.multiPlayers = new GameObject[Characters.Length];
            for (int i = 0; i < Characters.Length; i++)
            {
                // Each character's player is built live at the origin with id i, so each has its
                // own bullet, shell, helmet and other prefabs.
                var guy = Player(Characters[i], Vector2.zero, i);
                // The lookup runs while the player is still active. GetComponentInChildren without
                // true skips inactive objects, and the player is about to move under the inactive
                // prefabs parent. Each player gets its own cloner_capsule prefab.
                guy.GetComponentInChildren<Resurrector>().clonerUnit = Prefab("cloner_capsule", 0, typeof(SpriteRenderer));
                // false keeps the player's local position at zero under the prefabs parent.
                guy.transform.SetParent(prefabs, false);
                respawn.multiPlayers[i] = guy.gameObject;
            }
        }

        // A versus level: the match HUD (each joined player's kill marks) and the winner screen with rematch/exit.
        static void VersusLevel(MatchTypes type)
        {
            // Four spawn points: -12 and -6 face right, 6 and 12 face left.
            MultiLevel(false, -12, -6, 6, 12);
            // the grenade's blast reaches the players too, as the knife does
            foreach (var grenade in prefabs.GetComponentsInChildren<Grenade>(true))
                grenade.bullet.GetComponent<FxExplosion>().layers = new[] { "Units", "Enemy", "Player" };
            Obj("UnlockKnifeAndGrenade", null, typeof(UnlockKnifeAndGrenade)).GetComponent<UnlockKnifeAndGrenade>().type = type;
            var hud = Obj("GUIMP", null, typeof(RectTransform), typeof(Canvas)).transform;
            // One HUD panel per possible player, UIMP_P1..P4, each with ten kill labels named
            // 1..10.
            for (int p = 1; p <= 4; p++)
            {
                var player = Obj("UIMP_P" + p, hud, typeof(RectTransform));
                var kills = Obj("kills", player.transform, typeof(RectTransform));
                for (int k = 1; k <= 10; k++) Label(k.ToString(), kills.transform, "P" + p + " kills " + k);
                kills.AddComponent<KillsCounter>();
                player.AddComponent<GUIMPlayer>();
            }

            var end = Obj("UIMP_DM_End", hud, typeof(RectTransform));
            var units = Obj("Players", end.transform, typeof(RectTransform));
            for (int p = 1; p <= 4; p++)
            {
                var unit = Obj("P" + p, units.transform, typeof(RectTransform), typeof(Animator));
                var anim = unit.GetComponent<Animator>();
                // Each player's result card starts idle. isWinner leads to the win state and
                // isNormal to the normal one, and each settles 1 s later.
                anim.SetStateTable("Multi_DM_Stats_idle", ("isWinner", true, "Multi_DM_Stats_win"), ("isNormal", true, "Multi_DM_Stats_normal"));
                anim.AddTimedTransition("Multi_DM_Stats_win", 1f, "Multi_DM_Stats_win_stop");
                anim.AddTimedTransition("Multi_DM_Stats_normal", 1f, "Multi_DM_Stats_normal_stop");
                var gfx = Obj("gfx", unit.transform, typeof(RectTransform)).transform;
                // The gfx labels are named 1..4, one per character, unlike the 0-based names in
                // the menus, and all start hidden.
                for (int c = 0; c < Characters.Length; c++) Hidden(Label((c + 1).ToString(), gfx, "P" + p + " was " + Characters[c]).gameObject);
                Label("stat_kill", Obj("counter_left", unit.transform, typeof(RectTransform)).transform, "");
                Label("stat_death", Obj("counter_right", unit.transform, typeof(RectTransform)).transform, "");
                Hidden(Obj("frame_win", unit.transform, typeof(RectTransform)));
                Hidden(Label("badge_win", unit.transform, "P" + p + " wins").gameObject);
                Hidden(Label("badge_draw", unit.transform, "P" + p + " draw").gameObject);
                unit.AddComponent<GUIMPPlayerUnit>();
            }
            units.AddComponent<GUIMPPlayers>();
            var menu = Obj("Menu", end.transform, typeof(RectTransform), typeof(Animator));
            // The rematch menu shows when "show" is true and settles 0.5 s later. Choose lists
            // rematch, then exit.
            menu.GetComponent<Animator>().SetStateTable("Multi_Menu_hidden", ("show", true, "Multi_Menu_Rematch"));
            menu.GetComponent<Animator>().AddTimedTransition("Multi_Menu_Rematch", 0.5f, "Multi_Menu_Rematch_stop");
            var selection = Obj("Selection", menu.transform, typeof(RectTransform)).transform;
            var choose = Obj("Choose", selection, typeof(RectTransform)).transform;
            Label("rematch", choose, "> Rematch");
            Label("exit", choose, "> Exit");
            Obj("up", selection, typeof(RectTransform), typeof(Image));
            Obj("down", selection, typeof(RectTransform), typeof(Image));
            menu.AddComponent<GUIMPMenu>();
            end.AddComponent<GUIMPWinner>();
            // The fade-out object starts inactive. GUIMPManager is added last, once the whole HUD
            // exists.
            var fadeOut = Hidden(Obj("FADE_MP", hud, typeof(RectTransform), typeof(Animator))).GetComponent<Animator>();
            fadeOut.SetStateTable("Multi_fade_off", ("start", true, "Multi_fade_on"));
            fadeOut.AddTimedTransition("Multi_fade_on", 0.5f, "Multi_fade_wait");
            hud.gameObject.AddComponent<GUIMPManager>();
        }

        // A co-op level: the shared cash and a panel for each player, cloners of resurrection pods, helmets (none
        // while a player wears one) and coins, and the exit to the next level.
        static void CoOpLevel(string next)
        {
            // All four spawn points lie left of centre, so every co-op player spawns facing right.
            MultiLevel(true, -12, -9, -6, -3);
            var hud = Obj("GUI_CoOp", null, typeof(RectTransform), typeof(Canvas)).transform;
            Label("_count", Obj("UI_Cash", hud, typeof(RectTransform)).transform, "");
            for (int p = 1; p <= 4; p++)
            {
                // Panels UICO_P1..P4 start hidden. Each holds four character labels named 0..3, a
                // "dead" label and a hidden cloner marker.
                var unit = Hidden(Obj("UICO_P" + p, hud, typeof(RectTransform)));
                var shown = Obj("UICO_Player", unit.transform, typeof(RectTransform)).transform;
                for (int c = 0; c < Characters.Length; c++) Label(c.ToString(), shown, "panel " + p + ": " + Characters[c]);
                Label("dead", shown, "panel " + p + ": dead");
                Hidden(Label("img", Obj("UICO_GotCloner", unit.transform, typeof(RectTransform)).transform, "panel " + p + ": cloner").gameObject);
                unit.AddComponent<CoOpUnit>();
            }
            var allDie = Obj("FADE_all_die", hud, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();
            allDie.SetStateTable("Fade_idle", ("allDie", true, "Fade_die"));
            allDie.AddTimedTransition("Fade_die", 0.5f, "Fade_wait");
            // The all-die fade goes to Fade_die when allDie is true and reaches Fade_wait 0.5 s
            // later. The co-op HUD holds this Animator.
            hud.gameObject.AddComponent<CoOpHUD>().fade = allDie;

            var pod = Prefab("resurrection", LayerItems, typeof(SpriteRenderer), typeof(BoxResurrection));
            // The pod's pickup area spans -0.5..0.5 on both axes, a unit square around the origin.
            pod.GetComponent<BoxResurrection>().area = new Rect(-0.5f, -0.5f, 1, 1);
            var pods = Obj("pods", null, typeof(FxCloner)).GetComponent<FxCloner>();
            Cloner(pods, new Vector2(0, 0.5f), pod);
            var helmet = Prefab("helmet", LayerItems, typeof(SpriteRenderer), typeof(BoxHelmet));
            helmet.GetComponent<BoxHelmet>().area = new Rect(-0.5f, -0.5f, 1, 1);
            // Passed to Cloner as an FxCloner, so it gets the same settings as the pods.
            var helmets = Obj("helmets", null, typeof(ClonerWithGuyStuff)).GetComponent<ClonerWithGuyStuff>();
            helmets.stuffToLockClone = ClonerWithGuyStuff.GuyStuff.helmet;
            Cloner(helmets, new Vector2(-1.5f, 0.5f), helmet);
            var coin = Prefab("coin", 0, typeof(SpriteRenderer), typeof(CoinGift)).GetComponent<CoinGift>();
            coin.value = new CoinGift.CoinValue { from = 5, to = 5 };
            coin.radius = 0.5f;
            // The coin cloner is set up by hand rather than through Cloner. Its two clone points
            // are (0, 0) and (1.5, 0), with the object itself at (3, 0.5), and maxCountClone is 1.
            var coins = Obj("coins", null, typeof(ClonerPoints)).GetComponent<ClonerPoints>();
            coins.transform.position = new Vector2(3, 0.5f);
            coins.cloneObj = new[] { coin.gameObject };
            coins.clonePoints = new[] { Vector2.zero, new Vector2(1.5f, 0) };
            coins.maxCountClone = 1;
            coins.liveTime = 0;
            coins.isWithoutRotation = true;

            var fade = Obj("FADE_complete", hud, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();
            fade.SetStateTable("Fade_idle", ("Guy_Completed", true, "Fade_complete"));
            // The completion fade reaches Fade_complete_wait 0.5 s after Guy_Completed.
            fade.AddTimedTransition("Fade_complete", 0.5f, "Fade_complete_wait");
            // the last level's exit is a plain one: back to the menu
            var exit = (TeleBetweenLevels)Obj("exit", null, next == "menu_main" ? typeof(TeleBetweenLevels) : typeof(TeleBetweenLevelsCoOp)).GetComponent<TeleBetweenLevels>();
            exit.transform.position = new Vector2(12, 1);
            exit.area = new Vector2(1, 2);
            exit.nextSceneName = next;
            exit.fade = fade;
        }

        // One more of the pickup once the last is taken.
        static void Cloner(FxCloner cloner, Vector2 position, GameObject pickup)
        {
            // Sets the position and settings on an existing cloner. cloneObj becomes a new array
            // holding only the given pickup, replacing any earlier list.
            cloner.transform.position = position;
            cloner.cloneObj = new[] { pickup };
            cloner.repeatTime = 3f;
            cloner.liveTime = 0f;
            cloner.holdMaxCount = 1;
            cloner.isWithoutRotation = true;
        }
    }
}
