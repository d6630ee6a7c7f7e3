// A level from start to end: pause, checkpoint, exit with the results screen, music and sound (jobs 19, 20, 21, 23).
using System.Linq;
using System.Reflection;
using Calretro.Example;
using Calretro.Game.Adverts;
using Calretro.Game.Camera;
using Calretro.Game.Gui.MobileGUI.Level.Pause;
using Calretro.Game.Gui.SingleScene.Pause;
using Calretro.Game.Hit;
using Calretro.Game.Inputs.MusicSound;
using Calretro.Game.Music;
using Calretro.Game.Music.Units;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.SaveDatas.SavePoint.Xml;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Teleports;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Calretro.Tests.World;

namespace Calretro.Tests
{
    public class FlowTests : System.IDisposable
    {
        /// <summary>
        /// Level(true) sets the static Scenes.touchGui, so Dispose clears it to keep the touch
        /// layout out of the next test, then fails on any logged error.
        /// </summary>
        public void Dispose() { Scenes.touchGui = false; Assert.Empty(Engine.Errors); }

        /// <summary>
        /// Loads level_1 without returning to the menu, for tests that are already in the menu or
        /// want to keep the menu's state, such as a second run of the level.
        /// </summary>
        static Guy Play()
        {
            Engine.LoadScene("level_1");
            Engine.RunSeconds(1.2f);
            return Object.FindObjectOfType<Guy>();
        }

        static Guy Level(bool touch = false)
        {
            // touchGui is set before the menu and the level load so the scene is built with or
            // without the touch layout.
            Scenes.touchGui = touch;
            World.Menu();
            return Play();
        }

        static void Tap(params KeyCode[] keys)
        {
            // Each key is held for three frames and followed by twelve idle frames, so a menu sees
            // separate presses in the given order.
            foreach (var key in keys)
            {
                Input.Press(key);
                Engine.Frames(3);
                Input.Release(key);
                Engine.Frames(12);
            }
        }

        static string Text(string path) { return World.Find<Text>(path).text; }

        /// <summary>
        /// Gives the first MusicUnit whose unitName matches, or null. Tests wait for null to see
        /// that a track has ended.
        /// </summary>
        static MusicUnit Music(string name) { return Object.FindObjectsOfType<MusicUnit>().FirstOrDefault(m => m.unitName == name); }

        // Through the checkpoint door into the camera room, its door on to room 2, room 2's coin, new gun and
        // blueprint, into the exit.
        static Guy Finish(Guy guy)
        {
            Put(guy, 4f);
            Put(guy, 31.5f);
            // The extra frames after each door position let its teleport finish before the next
            // Put moves the player.
            Engine.Frames(5);
            Put(guy, 71.7f);
            Engine.Frames(5);
            Put(guy, 78f);
            Put(guy, 79f);
            Put(guy, 80f);
            Put(guy, 82f);
            return guy;
        }

        [Fact]
        public void EscapePausesTimeAndSoundThenTheStripeContinuesRestartsOrExits()
        {
            var guy = Level();
            var hum = World.Find<AudioSource>("Exit/exit_hum");
            Input.SetJoystickNames("Generic USB Gamepad");
            Engine.RunSeconds(1);
            // The pause is sent as "1 button 7" on a joystick named a second earlier.
            Input.PressButton("1 button 7");
            Engine.Frames(3);
            Input.ReleaseButton("1 button 7");
            Engine.RunSeconds(0.3f);
            Assert.True(UIPauseLevel.instance.isPauseOn);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, hum.pitch);
            // With timeScale 0, Time.time must stay the same through the next half second.
            float time = Time.time;
            Engine.RunSeconds(0.5f);
            Assert.Equal(time, Time.time);
            Tap(KeyCode.Return);
            Engine.RunSeconds(0.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(1f, hum.pitch);

            // Escape, Right, Right, Return destroys the player and reloads level_1 with time
            // running again.
            Tap(KeyCode.Escape, KeyCode.RightArrow, KeyCode.RightArrow, KeyCode.Return);
            Assert.True(Engine.RunUntil(() => guy == null, 100));
            Engine.RunSeconds(1.2f);
            Assert.Equal("level_1", Application.loadedLevelName);
            Assert.Equal(1f, Time.timeScale);

            // This sequence alone keeps level_1 loaded; menu_main loads only after the further
            // Return, Left, Return.
            Tap(KeyCode.Escape, KeyCode.RightArrow, KeyCode.Return, KeyCode.Return);
            Assert.Equal("level_1", Application.loadedLevelName);
            Tap(KeyCode.Return, KeyCode.LeftArrow, KeyCode.Return);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_main", 100));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheTouchPauseButtonsContinueRestartAndGoToTheMenu()
        {
            var guy = Level(true);
            var pause = (PauseUI)UIPauseLevel.instance;
            pause.OnButtonPause();
            Engine.RunSeconds(0.5f);
            Assert.Equal(0f, Time.timeScale);
            // After the touch pause the "C" button starts out selected.
            Assert.Equal("C", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);
            World.Find<Button>("HUD/UIPause/stripe/C").onClick.Invoke();
            Engine.RunSeconds(0.5f);
            Assert.Equal(1f, Time.timeScale);
            World.Find<Button>("HUD/ButtonRestart").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => guy == null, 100));
            Engine.RunSeconds(1.2f);
            guy = Object.FindObjectOfType<Guy>();
            // The restart built a new pause object, so it is fetched again before each use.
            pause = (PauseUI)UIPauseLevel.instance;
            pause.OnButtonPause();
            Engine.RunSeconds(0.5f);
            World.Find<Button>("HUD/UIPause/stripe/R").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => guy == null, 100));
            Assert.Equal(1f, Time.timeScale);
            Engine.RunSeconds(1.2f);
            pause = (PauseUI)UIPauseLevel.instance;
            pause.OnButtonPause();
            Engine.RunSeconds(0.5f);
            pause.OnButtonMenu();
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_main", 100));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheExitRecordsTheLevelShowsWhatItBroughtAndJumpGoesOn()
        {
            var guy = Finish(Level());
            // The count text starts empty; the test waits for it to fill and then gives two more
            // frames before reading "15".
            Assert.True(Engine.RunUntil(() => Text("HUD/FADE_start/cash/count") != "", 100));
            Engine.Frames(2);
            Assert.Equal("15", Text("HUD/FADE_start/cash/count"));
            Assert.True(GameObject.Find("HUD/FADE_start/weapons/shoot").activeSelf);
            Assert.Equal("1 / 5", Text("HUD/FADE_start/blueprints/count"));
            // The exit records level_1 in MapManager, adds 15 to the shop's coins and the gun
            // "shoot" to its guns.
            Assert.NotNull(MapManager.instance.GetLevel("level_1"));
            Assert.Equal(15, ShopManager.instance.allCollectedCoints);
            Assert.True(ShopManager.instance.IsCheckGun("shoot"));
            Tap(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "level_2", 100));
            // After Z the saved point names level_2 and has isOnlyLoadLevel set.
            var save = SavePoint.Load();
            Assert.True(save.isOnlyLoadLevel);
            Assert.Equal("level_2", save.levelName);
        }

        [Fact]
        public void AQuietExitFadesToTheMenuWithoutRecordingTheLevel()
        {
            var guy = Level();
            Engine.Build(() =>
            {
                // A quiet teleport is added at (-11, 1) with a 1 by 2 area and the HUD fade
                // animator, then the player is put on it.
                var quiet = Scenes.Obj("quiet", null, typeof(TeleBetweenLevelsQuiet)).GetComponent<TeleBetweenLevelsQuiet>();
                quiet.transform.position = new Vector2(-11f, 1f);
                quiet.area = new Vector2(1, 2);
                quiet.fade = World.Find<Animator>("HUD/FADE_start");
            });
            var level = Music("level");
            Put(guy, -11f);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_main", 300));
            // Unlike the normal exit, this one leaves level_1 unrecorded, and the level's music
            // unit is destroyed.
            Assert.Null(MapManager.instance.GetLevel("level_1"));
            Assert.True(Engine.RunUntil(() => level == null, 300));
        }

        [Fact]
        public void TheTouchResultsScreenShowsTheInterstitialAsTheAdvertCountsAndItsButtonsLoad()
        {
            var guy = Level(true);
            var admob = typeof(AdvertAdmob);
            // countToShow and interstitial are private, so they are reached by reflection. A count
            // of 1 makes the next results screen show the interstitial, which sets shown through
            // OnAdOpening.
            admob.GetField("countToShow", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AdvertAdmob.instance, 1);
            var ad = (InterstitialAd)admob.GetField("interstitial", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AdvertAdmob.instance);
            bool shown = false;
            ad.OnAdOpening += (s, e) => shown = true;
            Finish(guy);
            Assert.True(Engine.RunUntil(() => shown, 100));
            Engine.Frames(3);
            Assert.Equal("15", Text("HUD/UIComplete/cash/count"));
            World.Find<Button>("HUD/UIComplete/ButtonNext").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "level_2", 100));
        }

        [Fact]
        public void TheCheckpointDoorMovesThePlayerCameraAndZoneAndSavesADeathRestoresIt()
        {
            var guy = Level();
            var bg = GameObject.Find("bg_far").transform;
            Put(guy, 4f);
            Put(guy, 31.5f);
            Engine.RunSeconds(1.5f);
            // The door at 31.5 sends both the player and the camera to x 43 and saves level_1 with
            // 5 coins.
            Assert.Equal(43f, guy.transform.position.x, 0);
            Assert.Equal(43f, CameraLookPlayer.instance.transform.position.x, 0);
            var save = SavePoint.Load();
            Assert.Equal("level_1", save.levelName);
            Assert.Equal(5, save.coinsCollected);
            // bg_far's x is taken after the door; it must be past 30, so it moved with the camera,
            // and it must come back to the same x after the death.
            float bgx = bg.position.x;
            Put(guy, 78f);
            Put(guy, 80f);
            Assert.Single(MapManager.instance.currentCollectedBlueprints);

            // After an instant kill the player respawns at 43 with 5 coins. The blueprint picked
            // up after the checkpoint is dropped from the collected list and is back in the scene.
            guy.OnInstancKill(new HitMessage());
            Assert.True(Engine.RunUntil(() => guy == null, 300));
            Engine.RunSeconds(1.2f);
            guy = Object.FindObjectOfType<Guy>();
            Assert.Equal(43f, guy.transform.position.x, 0);
            Assert.Equal(5, MapManager.instance.currentCollectedCoins);
            Assert.Equal("5", Text("HUD/UI_Cash/_count"));
            Assert.Empty(MapManager.instance.currentCollectedBlueprints);
            Assert.NotNull(GameObject.Find("blueprint"));
            Assert.Equal(43f, CameraLookPlayer.instance.transform.position.x, 0);
            Assert.True(bgx > 30f);
            Assert.Equal(bgx, GameObject.Find("bg_far").transform.position.x, 1);
        }

        [Fact]
        public void TheLevelsTrackFadesInAtTheSavedVolumeAndStopsAtTheExitSoundsPlay()
        {
            World.Menu();
            // The music volume is set before the level loads, so the level track's fade-in ends at
            // 0.3. The exit hum uses the effects volume.
            Preferency.instance.volumeMusic = 0.3f;
            var guy = Play();
            var level = Music("level");
            Assert.True(level.isPlaying || Engine.RunUntil(() => level.isPlaying, 200));
            Engine.RunSeconds(0.5f);
            Assert.Equal(0.3f, level.GetComponent<AudioSource>().volume, 2);
            Assert.Equal(Preferency.instance.volumeFX, World.Find<AudioSource>("Exit/exit_hum").volume);

            Input.Press(KeyCode.Z);
            Engine.Frames(3);
            Input.Release(KeyCode.Z);
            Assert.True(guy.GetComponent<AudioSource>().isPlaying);
            var sfx = new GameObject("enemy", typeof(AudioSource)).AddComponent<EnemySoundFX>();
            // 44100 samples at 44100 Hz make a one-second clip for the enemy's sound list.
            sfx.audios = new[] { new EnemySoundFX.AudioEnemy { clip = AudioClip.Create("saw", 44100, 1, 44100, false) } };
            Engine.Frames(2);
            sfx.PlayFx(EnemySoundFX.SoundType.attack);
            Assert.True(sfx.GetComponent<AudioSource>().isPlaying);

            Finish(guy);
            Assert.True(Engine.RunUntil(() => level == null, 300));
        }

        [Fact]
        public void AFinishedLevelIsRecordedOnceWhenFinishedTwice()
        {
            Finish(Level());
            Engine.RunSeconds(1);
            Tap(KeyCode.Escape);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_main", 100));
            Engine.Frames(2);
            // On the second run no FirstAddGun remains, as the gun is already owned. The level is
            // recorded once, coins reach 30 (15 + 15), and blueprints still read "1 / 5".
            var guy = Finish(Play());
            Assert.Empty(Object.FindObjectsOfType<FirstAddGun>());
            Assert.True(Engine.RunUntil(() => Text("HUD/FADE_start/cash/count") != "", 100));
            Assert.Single(MapManager.instance.allLevelsFinish);
            Assert.Equal(1, MapManager.instance.GetLevel("level_1").blueprint.collected);
            Assert.Equal("shoot", MapManager.instance.GetLevel("level_1").weapon.name);
            Assert.Equal(30, ShopManager.instance.allCollectedCoints);
            Assert.Equal("1 / 5", Text("HUD/FADE_start/blueprints/count"));
        }

        [Fact]
        public void ACheckpointIsRestoredAfterTheGameRestartsThroughContinue()
        {
            var guy = Level();
            Put(guy, 4f);
            Put(guy, 31.5f);
            Engine.RunSeconds(1.5f);
            // After the restart Continue is enabled. It restores the checkpoint at 43 with 5 coins
            // and no weapons collected since.
            World.Restart();
            Assert.True(World.Find<Button>("Canvas/MainMenu/ButtonContinue").interactable);
            World.Find<Button>("Canvas/MainMenu/ButtonContinue").onClick.Invoke();
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "level_1", 100));
            Engine.RunSeconds(1.2f);
            guy = Object.FindObjectOfType<Guy>();
            Assert.Equal(43f, guy.transform.position.x, 0);
            Assert.Equal(5, MapManager.instance.currentCollectedCoins);
            Assert.Empty(MapManager.instance.currentCollectedWeapons);
            Assert.Equal(43f, CameraLookPlayer.instance.transform.position.x, 0);
        }

        [Fact]
        public void APauseWhileATimedTrackPlaysKeepsItsTimeAndTheLevelTrackWaitsForIt()
        {
            Level();
            var starter = new GameObject("music_fanfare").AddComponent<MusicStarter>();
            starter.isPlayMusicLevelName = false;
            starter.musicName = "fanfare";
            // The fanfare is meant to last 2 s and pauses the level track. The pause comes 1 s in,
            // and the fanfare is still there 3 s later, so paused time does not count. After
            // Return it ends and the level track plays again.
            starter.timeToPlay = 2f;
            Assert.True(Engine.RunUntil(() => Music("fanfare") != null, 300));
            var level = Music("level");
            Assert.True(level.pause);
            Engine.RunSeconds(1);
            Tap(KeyCode.Escape);
            Engine.RunSeconds(3);
            Assert.NotNull(Music("fanfare"));
            Assert.True(level.pause);
            Tap(KeyCode.Return);
            Assert.True(Engine.RunUntil(() => Music("fanfare") == null, 400));
            Assert.True(Engine.RunUntil(() => level.isPlaying, 200));
        }

        [Fact]
        public void ALevelTrackPausedForATimedTrackStopsWhenTheLevelMusicEnds()
        {
            Level();
            MusicManager.instance.OnMusicPlay("fanfare", 5f);
            Assert.True(Engine.RunUntil(() => Music("fanfare") != null, 300));
            var level = Music("level");
            Assert.True(level.pause);
            // Ending the level music removes the level track even while a timed track keeps it
            // paused.
            MusicManager.instance.OnLevelMusicEnd();
            Assert.True(Engine.RunUntil(() => level == null, 300));
        }

        [Fact]
        public void ATimedTrackReplacedByAnotherKeepsTheLevelTrackPaused()
        {
            Level();
            var music = MusicManager.instance;
            // A "drums" unit with a four-second clip (44100 × 4 samples at 44100 Hz) is added to
            // the manager's units. Starting it removes the fanfare, yet the level track stays
            // paused until the drums are gone.
            music.units = music.units.Concat(new[] { new MusicManager.Unit { name = "drums", fadeTime = 0.5f,
                type = MusicManager.Type.timeToPlay, music = AudioClip.Create("drums", 44100 * 4, 1, 44100, false) } }).ToArray();
            music.OnMusicPlay("fanfare", 5f);
            Assert.True(Engine.RunUntil(() => Music("fanfare") != null && Music("fanfare").isPlaying, 600));
            var level = Music("level");
            music.OnMusicPlay("drums", 5f);
            Assert.True(Engine.RunUntil(() => Music("fanfare") == null, 300));
            Engine.RunSeconds(1);
            Assert.True(level.pause);
            Assert.True(Engine.RunUntil(() => Music("drums") == null, 600));
            Assert.True(Engine.RunUntil(() => level.isPlaying, 200));
        }

        [Fact]
        public void TheInterstitialComesBackAfterMinToMaxResults()
        {
            World.Menu();
            var count = typeof(AdvertAdmob).GetField("countToShow", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each round forces the count to 1 so the interstitial shows. The count read
            // afterwards must lie between showCountMin and showCountMax.
            for (int i = 0; i < 10; i++)
            {
                count.SetValue(AdvertAdmob.instance, 1);
                AdvertAdmob.instance.ShowInterstitial();
                Assert.InRange((int)count.GetValue(AdvertAdmob.instance), AdvertAdmob.instance.showCountMin, AdvertAdmob.instance.showCountMax);
                Engine.Frames(2);
            }
        }
    }
}
