// The guns and bullets beyond the hand guns (example/Guns.cs): the big guns, the laser, the grenade launcher, the weapon
// crate, rockets with their blast, shells, contact effects, the screen wrap of bullets and the suicide.
using System;
using System.Linq;
using Calretro.Example;
using Calretro.Game;
using Calretro.Game.Bullets;
using Calretro.Game.Guns;
using Calretro.Game.SaveDatas.Shop;
using Calretro.Game.Units.Bosses.L4;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;
using Xunit;
using BoxUnit = Calretro.Game.Units.Enemys.Box.Box;

using static Calretro.Tests.World;

namespace Calretro.Tests
{
    /// <summary>
    /// Each test builds its own scene through World and Engine and drives the guy only by simulated
    /// key presses. xUnit disposes the class instance after every test, so Dispose runs once per
    /// test.
    /// </summary>
    public class GunTests : IDisposable
    {
        /// <summary>
        /// Fails a test whose own asserts passed if the engine logged any error while it ran.
        /// </summary>
        public void Dispose() { Assert.Empty(Engine.Errors); }


        /// <summary>
        /// Goes through the menu before loading level_1, then lets the level run one second before
        /// looking up the Guy. FindObjectOfType returns null if no Guy is active.
        /// </summary>
        static Guy Level()
        {
            World.Menu();
            Engine.LoadScene("level_1");
            Engine.RunSeconds(1);
            return UnityEngine.Object.FindObjectOfType<Guy>();
        }


        /// <summary>
        /// Boxes stand at height 0.5, so the x argument alone places them along the floor.
        /// </summary>
        static BoxUnit Box(float x) { return Scenes.Box<BoxUnit>("box", new Vector2(x, 0.5f)); }

        // the guy takes the floor gun of that kind put under him and turns right
        static void Take(Guy guy, GunsList type)
        {
            var gun = World.Add(() => Scenes.FloorGun(type, guy.transform.position));
            // The floor gun deactivates once it is picked up. If that does not happen within the
            // limit of 100, RunUntil returns false and the assert fails.
            Assert.True(Engine.RunUntil(() => !gun.gameObject.activeSelf, 100));
            // Facing right matters because later shots go toward +x, where the tests put their
            // targets.
            Hold(KeyCode.RightArrow, 0.02f);
        }

        /// <summary>
        /// The extra frame after the release lets the game see the key go up before the next step
        /// reads the input.
        /// </summary>
        static void Hold(KeyCode key, float seconds)
        {
            Input.Press(key);
            Engine.RunSeconds(seconds);
            Input.Release(key);
            Engine.Frames(1);
        }

        /// <summary>
        /// Returns the first object with that name that is active in the hierarchy, or null. Tests
        /// use null to mean "gone" or "not spawned yet".
        /// </summary>
        static GameObject Shown(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// Returns null when no active thrown gun of that type exists.
        /// </summary>
        static ThrowedGun Thrown(GunsList type)
        {
            return UnityEngine.Object.FindObjectsOfType<ThrowedGun>().FirstOrDefault(g => g.throwedGun == type && g.gameObject.activeSelf);
        }

        [Fact]
        public void TheBigGunTakesBothHandsFiresFlingingShellsAndIsThrown()
        {
            var guy = World.Arena();
            var walker = World.Add(() => Scenes.Kamikaze(new Vector2(10, 0.6f)));
            Take(guy, GunsList.GB_mini);
            // Holding the big gun shows as one active gun under the big slot, and the guy's move
            // speed becomes 3.5.
            Assert.Equal("G_BIG_mini", guy.mgGuns.ActiveGunNameBig);
            Assert.Equal(1, guy.mgGuns.anyActiveCount);
            Assert.Equal(3.5f, guy.Properties.CurrentProperty.speedMove);
            Input.Press(KeyCode.X);
            Assert.True(Engine.RunUntil(() => Shown("shell") != null, 10));
            // An upward y velocity shows the shell is flung out rather than dropped.
            Assert.True(Shown("shell").GetComponent<Rigidbody2D>().velocity.y > 0);
            Assert.True(Engine.RunUntil(() => !walker.gameObject.activeSelf, 50));
            Input.Release(KeyCode.X);
            Assert.False(guy.isDie);
            Engine.RunSeconds(1.5f);
            // Within 1.5 seconds of the last shot the shells are gone.
            Assert.Null(Shown("shell"));

            // C throws the held gun. Afterwards no gun is active and the properties report
            // IsNothing.
            Hold(KeyCode.C, 0.05f);
            Assert.Equal(0, guy.mgGuns.anyActiveCount);
            Assert.True(guy.Properties.IsNothing);
            Assert.True(Thrown(GunsList.GB_mini).GetComponent<Rigidbody2D>().velocity.x < 0); // back, as a hand gun
        }

        [Fact]
        public void AHandGunThrowsTheBigGunAndTheBigGunBothHandGuns()
        {
            var guy = World.Arena();
            Take(guy, GunsList.uzi);
            // The uzi and the heavy fill both hands. The turret then replaces them both, which
            // leaves one active gun and an empty hand A.
            Take(guy, GunsList.heavy);
            Take(guy, GunsList.GB_turret);
            Assert.Equal(1, guy.mgGuns.anyActiveCount);
            Assert.Null(guy.mgGuns.ActiveGunNameA);
            // Taking a hand gun while the big gun is held drops the big gun and leaves just the
            // uzi.
            Take(guy, GunsList.uzi);
            Assert.Equal("uzi_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Null(guy.mgGuns.ActiveGunNameBig);
            Assert.Equal(1, guy.mgGuns.anyActiveCount);
        }

        [Fact]
        public void TheBigTurretsShellGoesThroughEveryBoxOnItsWayAndStopsAtTheWall()
        {
            var guy = World.Arena();
            BoxUnit[] boxes = null;
            // Boxes at 3 and 5 stand before the wall at x 7, and the box at 9 stands behind it. So
            // the asserts show the shell passes through boxes but not through the wall.
            Engine.Build(() => { boxes = new[] { Box(3), Box(5), Box(9) }; Scenes.Block("wall", new Vector2(7, 1), new Vector2(1, 2)); });
            Take(guy, GunsList.GB_turret);
            Hold(KeyCode.X, 0.1f);
            Engine.RunSeconds(1.5f);
            Assert.False(boxes[0].gameObject.activeSelf);
            Assert.False(boxes[1].gameObject.activeSelf);
            Assert.True(boxes[2].gameObject.activeSelf);
        }

        [Fact]
        public void TheLaserKillsAlongItsBeamAndHidesItWhenFireIsLetGo()
        {
            var guy = World.Arena();
            var walker = World.Add(() => Scenes.Kamikaze(new Vector2(7, 0.6f)));
            Take(guy, GunsList.SH_laser);
            Assert.Equal("SH_laser_gun", guy.mgGuns.ActiveGunNameA);
            // The beam is a child of the gun's right-facing sprite and exists before firing. It is
            // only switched on while X is held.
            var beam = guy.transform.Find("guns/guns 1/SH_laser_gun/right/sprite_gun/laser");
            Input.Press(KeyCode.X);
            Engine.Frames(2);
            Assert.True(beam.gameObject.activeSelf);
            Assert.True(Engine.RunUntil(() => !walker.gameObject.activeSelf, 30));
            Assert.Null(Shown("bullet")); // the beam hits, no bullet flies
            Engine.Frames(2);
            // With the walker dead, the beam's x scale is expected to be 8, compared to one
            // decimal place.
            Assert.Equal(8f, beam.localScale.x, 1);
            Input.Release(KeyCode.X);
            Engine.Frames(2);
            Assert.False(beam.gameObject.activeSelf);
            Assert.False(guy.isDie);
        }

        [Fact]
        public void TheLaserStopsAtTheGround()
        {
            var guy = World.Arena();
            var box = World.Add(() => { Scenes.Block("wall", new Vector2(4, 1), new Vector2(1, 2)); return Box(6); });
            Take(guy, GunsList.SH_laser);
            Input.Press(KeyCode.X);
            Engine.RunSeconds(1);
            // fxStop marks where the beam ends. 3.5 is the near face of the 1-wide block centred
            // at 4, and the box at 6 behind the block survives.
            var stop = guy.transform.Find("guns/guns 1/SH_laser_gun/fxStop");
            Assert.True(stop.gameObject.activeSelf);
            Assert.Equal(3.5f, stop.position.x, 1);
            Assert.True(box.gameObject.activeSelf);
            Input.Release(KeyCode.X);
        }

        [Fact]
        public void TheL4GrenadeLauncherLobsItsBombOntoItsTarget()
        {
            var guy = World.Arena(4);
            BossL4 boss = null;
            // The launcher is built into the boss's "guns" child, so the boss's guns manager can
            // select it by name.
            Engine.Build(() => Scenes.Launcher((boss = Scenes.L4Boss(new Vector2(12, 1.1f))).transform.Find("guns")));
            // With the boss disabled, only the two calls below decide what is fired and at whom.
            boss.enabled = false; // its guns manager alone, told what to shoot at
            Engine.Frames(2);
            var guns = boss.GetComponentInChildren<Bossl4GunsManager>();
            guns.OnSelectedActiveGun("launcher");
            guns.OnShoot(guy.transform);
            var bomb = Shown("launcher_bomb");
            // The bomb starts rising, passes above 2 within half a second, and must come down on
            // the guy. Its landing x is expected near 4, the value passed to Arena.
            Assert.True(bomb.GetComponent<Rigidbody2D>().velocity.y > 0);
            Engine.RunSeconds(0.5f);
            Assert.True(bomb.transform.position.y > 2f);
            Assert.True(Engine.RunUntil(() => guy.isDie, 60));
            Assert.Equal(4f, bomb.transform.position.x, 0);
        }

        [Fact]
        public void TheWeaponCrateGivesAGunTheShopHasActive()
        {
            // Level is reloaded before each part, so each shop change starts from a fresh level.
            var guy = Level();
            Put(guy, 6f);
            // With heavy and uzi both in the shop, either may be given.
            Assert.Contains(guy.mgGuns.ActiveGunNameA, new[] { "heavy_gun", "uzi_gun" });
            var crate = GameObject.Find("crate").transform;
            // Once opened, the crate hides its gun and shows its open view.
            Assert.False(crate.Find("crate_gun").gameObject.activeSelf);
            Assert.True(crate.Find("open").gameObject.activeSelf);

            guy = Level();
            ShopManager.instance.RemoveGun(GunsList.heavy);
            Put(guy, 6f);
            Assert.Equal("uzi_gun", guy.mgGuns.ActiveGunNameA);

            guy = Level(); // a gun bought in the store
            ShopManager.instance.RemoveGun(GunsList.heavy);
            ShopManager.instance.RemoveGun(GunsList.uzi);
            ShopManager.instance.OnAddGun(GunsList.mini);
            Put(guy, 6f);
            // Even a gun outside the starting two is given when it is the only one in the shop,
            // and it fires.
            Assert.Equal("minigun_gun", guy.mgGuns.ActiveGunNameA);
            Hold(KeyCode.X, 0.1f);
            Assert.NotNull(Shown("bullet"));
        }

        [Fact]
        public void TheCrateNeverGivesTheGunTheHandHoldsNorABigGun()
        {
            var guy = Level();
            // GB_mini is in the shop, yet the asserts below show the crate gives no big gun.
            ShopManager.instance.OnAddGun(GunsList.GB_mini);
            Engine.RunSeconds(1);
            Put(guy, 2f);
            Put(guy, 27f, 3.6f);
            Assert.Equal("uzi_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Equal("heavy_gun", guy.mgGuns.ActiveGunNameB);
            Put(guy, 6f);
            // Hand A already holds the uzi, so the crate gives the heavy instead. The heavy takes
            // hand A beside the heavy in hand B, and the uzi is thrown out.
            Assert.Equal("heavy_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Equal("heavy_gun", guy.mgGuns.ActiveGunNameB);
            Assert.Null(guy.mgGuns.ActiveGunNameBig);
            Assert.NotNull(Thrown(GunsList.uzi));
        }

        [Fact]
        public void TheTurretsRocketBlowsUpOnThePlayerAndTheBlastBreaksTheBoxBeside()
        {
            var guy = World.Arena();
            // The box at -1.2 stands beside the guy, not in the rocket's path. Only the blast can
            // break it.
            var box = World.Add(() => { Scenes.RocketTurret(new Vector2(8, 0.4f)); return Box(-1.2f); });
            Assert.True(Engine.RunUntil(() => guy.isDie, 300));
            var blast = Shown("rocket_blast");
            // The blast is spawned within 1 unit of the guy, so the rocket exploded on him.
            Assert.True(Mathf.Abs(blast.transform.position.x - guy.transform.position.x) < 1f);
            Engine.Frames(5);
            Assert.False(box.gameObject.activeSelf);
        }

        [Fact]
        public void ARocketIsHarmlessForASecondThenTurnsToThePlayer()
        {
            var guy = World.Arena();
            Engine.Frames(2);
            // The rocket is taken from the pool at x -2, and its direction is set by hand since
            // nothing fired it.
            var rocket = PoolManager.Instance.Pull(World.Add(() => Scenes.Rocket()), new Vector3(-2, 0.3f, 0), Quaternion.identity);
            rocket.GetComponent<BulletBase>().Direction = Vector3.right;
            Engine.RunSeconds(0.8f);
            Assert.True(rocket.transform.position.x > 1f); // through him
            Assert.False(guy.isDie);
            // The rocket passed x 1 without killing him, so it must turn back to hit him later.
            Assert.True(Engine.RunUntil(() => guy.isDie, 250));
            Assert.NotNull(Shown("rocket_blast"));
        }

        [Fact]
        public void APuddleSplashesOnceWhereAUnitComesIn()
        {
            var guy = World.Arena();
            World.Add(() => Scenes.Puddle(3));
            Engine.Frames(2);
            // The puddle makes no splash on its own.
            Assert.Null(Shown("splash"));
            Put(guy, 3f);
            // The splash appears at the puddle's x and is gone after a second.
            Assert.Equal(3f, Shown("splash").transform.position.x, 1);
            Engine.RunSeconds(1);
            Assert.Null(Shown("splash"));
            // Leaving the puddle and coming back in brings a new splash, so there is one splash
            // per entry.
            Put(guy, -3f);
            Put(guy, 3.5f);
            Assert.NotNull(Shown("splash"));
        }

        [Fact]
        public void ABulletLeavingAtTheScreensEdgeComesBackFromTheOther()
        {
            var guy = World.Arena(36);
            // The wrap spans x -9 to 39. The box at -6 can only be hit by the rightward bullets
            // after they come back from the -9 side.
            var box = World.Add(() => { Scenes.ScreenWrap(-9, 39); return Box(-6); });
            Take(guy, GunsList.uzi);
            Input.Press(KeyCode.X);
            // A bullet with x below 0 shows it has come back from the other edge.
            Assert.True(Engine.RunUntil(() => Shown("bullet") != null && Shown("bullet").transform.position.x < 0, 60));
            Assert.True(Engine.RunUntil(() => !box.gameObject.activeSelf, 100));
            Input.Release(KeyCode.X);
        }

        [Fact]
        public void DownHeldStillLoadsTheSuicideThatBlowsThePlayerUp()
        {
            var guy = World.Arena();
            var box = World.Add(() => Box(1.5f));
            var views = guy.transform.Find("suicide/views");
            Input.Press(KeyCode.DownArrow);
            Engine.RunSeconds(0.2f);
            // After 0.2 seconds of holding down, the loaded view shows. After 0.7 seconds the used
            // view shows, but the guy still lives for a while before the blast.
            Assert.True(views.Find("loaded").gameObject.activeSelf);
            Engine.RunSeconds(0.5f);
            Assert.True(views.Find("used").gameObject.activeSelf);
            Assert.False(guy.isDie);
            Assert.True(Engine.RunUntil(() => guy.isDie, 120));
            Input.Release(KeyCode.DownArrow);
            // The explosion spawns at the guy's x. Five frames later it has broken the box at 1.5
            // beside him.
            Assert.Equal(guy.transform.position.x, Shown("explosion_suicide(Clone)").transform.position.x, 1);
            Engine.Frames(5);
            Assert.False(box.gameObject.activeSelf);
        }

        [Fact]
        public void TheSuicideNeedsDownHeldLongAndTheGuyStill()
        {
            var guy = World.Arena();
            // Down held for 1 second and then released does not set off the suicide, not even 2
            // seconds later.
            Hold(KeyCode.DownArrow, 1f);
            Engine.RunSeconds(2);
            Assert.False(guy.isDie);
            Assert.False(guy.transform.Find("suicide/views/used").gameObject.activeSelf);
            Input.Press(KeyCode.RightArrow);
            // Moving right while down is held 3 seconds does not set it off either.
            Hold(KeyCode.DownArrow, 3f);
            Input.Release(KeyCode.RightArrow);
            Assert.False(guy.isDie);
        }

        [Fact]
        public void TheCrateOfAShopWithNoHandGunLeftGivesNone()
        {
            var guy = Level();
            ShopManager.instance.RemoveGun(GunsList.heavy);
            ShopManager.instance.RemoveGun(GunsList.uzi);
            Put(guy, 6f);
            // An empty choice gives no gun and logs no error.
            Assert.Empty(Engine.Errors);
            Assert.Null(guy.mgGuns.ActiveGunNameA);
        }

        [Fact]
        public void TheLaserPlaysOneSoundLoopWhenFireIsPressedAgainSoon()
        {
            var guy = World.Arena();
            var laser = guy.transform.Find("guns/guns 1/SH_laser_gun").GetComponent<GunLaser>();
            // The clip is 1000 samples at 1000 Hz, so it lasts 1 second. The comment's half second
            // matches playing it with pinchMin and pinchMax both 2. The sounds are set before Take
            // so the laser has them when it fires.
            laser.sounds = new[] { new Gun.SoundUnitGun { type = Gun.SoundType.fire, clip = AudioClip.Create("beam", 1000, 1, 1000, false), pinchMin = 2f, pinchMax = 2f } };
            Take(guy, GunsList.SH_laser);
            var source = laser.GetComponent<AudioSource>();
            Hold(KeyCode.X, 0.2f);
            // The release and the quick re-press come 0.5 seconds after the first press. The sound
            // is still playing 0.2 seconds later, and it stops by 1.2 seconds.
            Engine.RunSeconds(0.3f);
            Input.Press(KeyCode.X);
            Engine.RunSeconds(0.2f);
            Assert.True(source.isPlaying);
            Engine.RunSeconds(0.5f); // its half-second sound played once a second: silent now
            Assert.False(source.isPlaying);
            Input.Release(KeyCode.X);
        }
    }
}
