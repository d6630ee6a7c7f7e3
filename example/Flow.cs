// The level's flow: the pause, a checkpoint door into a last room, the exit with the results screen, the music and
// the sounds. touchGui builds what the touch (mobile) scenes hold instead: the pause and the
// results screen with buttons (PauseUI, CompletedUI, which also shows the interstitial ad).
using System.Linq;
using Calretro.Game.Blueprint;
using Calretro.Game.Gui.MobileGUI.Level.Completed;
using Calretro.Game.Gui.MobileGUI.Level.Pause;
using Calretro.Game.Gui.SingleScene.LevelCompleted;
using Calretro.Game.Gui.SingleScene.Pause;
using Calretro.Game.Music;
using Calretro.Game.Sound;
using Calretro.Game.Units.CollectGift;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Teleports;
using Calretro.Game.ZoneLimit;
using UnityEngine;
using UnityEngine.UI;
using BlueprintType = Calretro.Game.SaveDatas.Map.Xml.Blueprint.Type;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        /// <summary>Build the scenes as the touch (mobile) build holds them.</summary>
        public static bool touchGui;

        static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
        }

        // menu_main's MusicManager also holds a timed track (a MusicStarter with its name plays it for a while).
        static void MusicUnits(MusicManager music)
        {
            music.units = music.units.Concat(new[] { new MusicManager.Unit { name = "fanfare", fadeTime = 0.5f,
                type = MusicManager.Type.timeToPlay, music = Clip("fanfare", 4f) } }).ToArray();
        }

        // The player's jump and landing sounds.
        static void PlayerSounds(GameObject player)
        {
            player.AddComponent<AudioSource>().playOnAwake = false;
            player.AddComponent<GuySoundsFx>().soundUnits = new[] {
                new GuySoundsFx.AudioUnitGuy { clip = Clip("jump", 0.2f), type = GuySoundsFx.SoundType.jump, pinchMin = 0.9f, pinchMax = 1.1f },
                new GuySoundsFx.AudioUnitGuy { clip = Clip("jump_gun", 0.2f), type = GuySoundsFx.SoundType.jumpWithGun },
                new GuySoundsFx.AudioUnitGuy { clip = Clip("fall", 0.2f), type = GuySoundsFx.SoundType.fall },
                new GuySoundsFx.AudioUnitGuy { clip = Clip("fall_gun", 0.2f), type = GuySoundsFx.SoundType.fallWithGun } };
        }

        // x: 31.5 the checkpoint door into the camera room (arrival 43), 72 its door into the last room (73..100,
        // right of the camera room): arrival 76, coin 78, a new gun 79, blueprint 80, exit 82.
        static void LevelFlow(Transform hud)
        {
            bool first = Application.loadedLevelName == "level_1";
            var fade = hud.Find("FADE_start").GetComponent<Animator>();

            Block("ground_2", new Vector2(86.5f, -0.5f), new Vector2(27, 1));
            Block("wall_2", new Vector2(100.5f, 5), new Vector2(1, 10));
            var room = Obj("room2", GameObject.Find("zones").transform, typeof(LimitUnit));
            room.transform.position = new Vector2(76, 0);
            Child("1", room.transform, 2, 2);
            Child("2", room.transform, 16, 2);

            Door("checkpoint", 31.5f, 43, 43, "room");
            Door("checkpoint_2", 72, 76, 78, room.name);

            var coin = Obj("coin_2", null, typeof(SpriteRenderer), typeof(CoinGift)).GetComponent<CoinGift>();
            coin.transform.position = new Vector2(78, 0.5f);
            coin.value = new CoinGift.CoinValue { from = 10, to = 10 };
            coin.radius = 0.5f;
            FloorGun(GunsList.shoot, new Vector2(79, 0.15f)).gameObject.AddComponent<FirstAddGun>();
            var print = Child("blueprint", null, 80, 0.5f, typeof(SpriteRenderer), typeof(BlueprintCollect)).GetComponent<BlueprintCollect>();
            print.nameId = Application.loadedLevelName + "_print";
            print.type = first ? BlueprintType.first : BlueprintType.second;
            print.radius = 0.5f;

            var exit = Child("Exit", null, 82, 1f, typeof(TeleBetweenLevels)).GetComponent<TeleBetweenLevels>();
            exit.area = new Vector2(1, 2);
            exit.fadeGuyDirect = Calretro.Game.Unit.UnitBase.SideDirect.right;
            exit.nextSceneName = first ? "level_2" : "menu_main";
            exit.isExitContinue = first;
            exit.fade = fade;
            var hum = Child("exit_hum", exit.transform, 0, 0, typeof(AudioSource), typeof(SoundVolume)).GetComponent<AudioSource>();
            hum.clip = Clip("hum", 2f);
            hum.loop = true;
            var boom = prefabs.Find("explosion").gameObject;
            boom.AddComponent<AudioSource>().playOnAwake = false;
            var booms = boom.AddComponent<SoundMultiAudio>();
            booms.clips = new[] { new AudioUnit { clip = Clip("boom", 1f), pinchMin = 0.8f, pinchMax = 1.2f } };
            booms.playOnEnabled = true;

            Results(touchGui ? CompletedPanel(hud) : fade.transform);
            if (touchGui) PauseButtons(hud, fade); else PauseStripe(hud);

            var music = Obj("music", null).AddComponent<MusicStarter>();
            music.isPlayMusicLevelName = false;
            music.musicName = "level";
        }

        // A door that takes the players to toX and the camera to cameraX in the zone, and saves a checkpoint there.
        static void Door(string name, float x, float toX, float cameraX, string zone)
        {
            var door = Obj(name, null, typeof(TeleBetweenPoints)).GetComponent<TeleBetweenPoints>();
            door.transform.position = new Vector2(x, 1f);
            door.trigger = new TeleBetweenPoints.Trigger { size = new Vector2(1, 2) };
            door.toPoint = Child(name + "_to", null, toX, 0.6f).transform;
            door.cameraPoint = Child(name + "_camera", null, cameraX, 2).transform;
            door.zone = zone;
        }

        // What the level brought: coins, a new gun, blueprint parts; shown when the panel's animator waits on them.
        static void Results(Transform panel)
        {
            Label("count", Obj("cash", panel, typeof(RectTransform), typeof(UICompleteCash)).transform, "");
            var guns = Obj("weapons", panel, typeof(RectTransform), typeof(Animator));
            guns.GetComponent<Animator>().SetStateTable("Weapon_hidden", ("weapon_show", true, "Weapon_visible"), ("weapon_show", false, "Weapon_hidden"));
            foreach (var gun in handGuns) Label(gun.ToString(), guns.transform, gun.ToString()).gameObject.SetActive(false);
            guns.AddComponent<UICompleteWeapons>();
            Label("count", Obj("blueprints", panel, typeof(RectTransform), typeof(UICompleteBlueprints)).transform, "");
        }

        static Transform CompletedPanel(Transform hud)
        {
            var panel = Obj("UIComplete", hud, typeof(RectTransform), typeof(Animator));
            var anim = panel.GetComponent<Animator>();
            anim.SetStateTable("Fade_complete_idle", ("Guy_Completed", true, "Fade_complete"), ("Guy_Completed", false, "Fade_complete_out"));
            anim.AddTimedTransition("Fade_complete", 0.5f, "Fade_complete_wait");
            var ui = panel.AddComponent<CompletedUI>();
            ButtonWith("ButtonMenu", panel.transform, "Menu").onClick.AddListener(ui.OnButtonMenu);
            ButtonWith("ButtonNext", panel.transform, "Next").onClick.AddListener(ui.OnButtonContinue);
            return panel.transform;
        }

        // The pause's animator runs on unscaled time, as the game stands still while it shows.
        static GameObject PausePanel(Transform hud)
        {
            var pause = Obj("UIPause", hud, typeof(RectTransform), typeof(Animator));
            var anim = pause.GetComponent<Animator>();
            anim.updateMode = AnimatorUpdateMode.UnscaledTime;
            anim.SetStateTable("Pause_idle", ("pause", true, "Pause_show"), ("pause", false, "Pause_hide"), ("isExit", true, "Pause_exit"));
            anim.AddTimedTransition("Pause_show", 0.2f, "Pause_on");
            anim.AddTimedTransition("Pause_hide", 0.2f, "Pause_idle");
            anim.AddTimedTransition("Pause_exit", 0.5f, "Pause_exit_end");
            return pause;
        }

        // Keys and pad: a stripe of continue / exit / restart moved with left and right, exit asks yes or no.
        static void PauseStripe(Transform hud)
        {
            var pause = PausePanel(hud);
            var stripe = Obj("stripe", pause.transform, typeof(RectTransform));
            Obj("L", stripe.transform, typeof(RectTransform), typeof(Image));
            Obj("R", stripe.transform, typeof(RectTransform), typeof(Image));
            Label("continue", stripe.transform, "Continue");
            Label("exit", stripe.transform, "Exit to menu");
            Label("reset", stripe.transform, "Restart");
            var choose = Obj("Choose", stripe.transform, typeof(RectTransform));
            Label("yes", choose.transform, "Yes");
            Label("no", choose.transform, "No");
            Obj("frame", choose.transform, typeof(RectTransform), typeof(Image));
            choose.AddComponent<UIPauseChoose>().timeOnChange = 0.15f;
            stripe.AddComponent<UIPauseStripe>().timeOnChange = 0.15f;
            pause.AddComponent<UIPauseLevel>();
        }

        // Touch: a pause button and a fast restart on the HUD, the pause's buttons (the level has its EventSystem).
        static void PauseButtons(Transform hud, Animator fade)
        {
            var pause = PausePanel(hud);
            var ui = pause.AddComponent<PauseUI>();
            var stripe = Obj("stripe", pause.transform, typeof(RectTransform)).transform;
            ButtonWith("C", stripe, "Continue").onClick.AddListener(ui.OnButtonContinue);
            ButtonWith("R", stripe, "Restart").onClick.AddListener(ui.OnButtonRestart);
            ButtonWith("M", stripe, "Menu").onClick.AddListener(ui.OnButtonMenu);
            ButtonWith("ButtonPause", hud, "||").onClick.AddListener(ui.OnButtonPause);
            ButtonWith("ButtonRestart", hud, "R").onClick.AddListener(() => ui.OnFastButtonRestart(fade));
        }
    }
}
