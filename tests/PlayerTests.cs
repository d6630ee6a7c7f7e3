// The player in the example's level: built with its parts, driven by keys through the engine stand-in's input.
using System.Linq;
using Calretro.Example;
using Calretro.Game.Camera;
using Calretro.Game.SaveDatas.Map;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Grenades;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Calretro.Tests.World;

namespace Calretro.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test ends by
    /// checking that Engine.Errors stayed empty.
    /// </summary>
    public class PlayerTests : System.IDisposable
    {
        // no script threw on the way
        public void Dispose() { Assert.Empty(Engine.Errors); }

        /// <summary>
        /// Opens the menu first, then level_1, and gives the scene one second before returning the
        /// single Guy it finds.
        /// </summary>
        static Guy Level()
        {
            World.Menu();
            Engine.LoadScene("level_1");
            Engine.RunSeconds(1);
            return Object.FindObjectOfType<Guy>();
        }

        static int Shown(string path)
        {
            // Counts the Image components under the HUD path, including its own.
            // GetComponentsInChildren skips inactive ones by default, so hidden icons don't count.
            // If the object at the path is inactive, Find returns null and this line throws.
            return GameObject.Find(path).GetComponentsInChildren<Image>().Length;
        }

        static T Live<T>(System.Func<T, bool> which) where T : Component
        {
            // Returns null when no live component of type T matches.
            return Object.FindObjectsOfType<T>().FirstOrDefault(which);
        }

        // Guy at the ledge's left wall, jumping at it with the right arrow held, ends hanging on its corner.
        static Guy Hanging()
        {
            var guy = Level();
            Put(guy, 22.5f);
            Input.Press(KeyCode.RightArrow);
            Input.Press(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => guy.IsClimb, 100));
            // Only Z is released. RightArrow stays held, so each caller releases it when the hold
            // must end.
            Input.Release(KeyCode.Z);
            Engine.Frames(2);
            return guy;
        }

        [Fact]
        public void ThePlayerWalksJumpsFallsAndClimbsALedge()
        {
            var guy = Level();
            Assert.True(guy.IsGrounded);
            Hold(KeyCode.LeftArrow, 0.2f);
            // 0.2 seconds of LeftArrow carries the guy past x -0.8 and turns it to face left.
            Assert.True(guy.transform.position.x < -0.8f && guy.Direction.x < 0);
            Assert.Equal(GuyAnim.States.move, guy.mgAnims.CurrentState);
            Engine.Frames(3);
            Assert.True(guy.isIdle);

            Input.Press(KeyCode.Z);
            // Holding Z must lift the guy above y 2 within 50 steps; releasing it lets the fall
            // state follow.
            Assert.True(Engine.RunUntil(() => guy.transform.position.y > 2f, 50));
            Input.Release(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => guy.mgAnims.CurrentState == GuyAnim.States.fall, 50));
            Assert.True(Engine.RunUntil(() => guy.IsGrounded, 100));
            Assert.Equal(0.6f, guy.transform.position.y, 1);

            guy = Hanging();
            Assert.Equal(GuyAnim.States.climbHold, guy.mgAnims.CurrentState);
            Assert.Equal(new Vector2(23.6f, 2.5f), (Vector2)guy.transform.position);
            Engine.RunSeconds(0.3f);
            // After 0.3 seconds on the corner, a tap of Z climbs up. With RightArrow still held,
            // the guy lands on the ledge top at y 3.6.
            Tap(KeyCode.Z);
            Assert.True(Engine.RunUntil(() => guy.IsGrounded, 100));
            Input.Release(KeyCode.RightArrow);
            Assert.Equal(3.6f, guy.transform.position.y, 1);
        }

        [Fact]
        public void ALedgeIsHeldUntilDownLetsItGo()
        {
            var guy = Hanging();
            Input.Release(KeyCode.RightArrow);
            Engine.RunSeconds(1);
            Assert.True(guy.IsClimb);
            // A short DownArrow lets go, and the guy falls back to the floor at 0.6 without
            // grabbing the ledge again.
            Hold(KeyCode.DownArrow, 0.1f);
            Assert.False(guy.IsClimb);
            Assert.True(Engine.RunUntil(() => guy.IsGrounded, 100));
            Assert.Equal(0.6f, guy.transform.position.y, 1);
            Assert.False(guy.IsClimb);
        }

        [Fact]
        public void AFloorGunIsPickedFiresBulletsThatKillTheWalkerAndIsThrownAway()
        {
            var guy = Level();
            var walker = Object.FindObjectOfType<EnemyWalkIdiot>();
            Hold(KeyCode.RightArrow, 0.4f);
            // Walking right for 0.4 seconds is enough to pick up the uzi lying on the floor.
            Assert.Equal("uzi_gun", guy.mgGuns.ActiveGunNameA);
            Assert.False(guy.Properties.IsNothing);
            Put(guy, 7f);
            Input.Press(KeyCode.X);
            // Firing from x 7 must leave the walker inactive within 50 steps, with the player
            // still alive.
            Assert.True(Engine.RunUntil(() => !walker.gameObject.activeSelf, 50));
            Input.Release(KeyCode.X);
            Assert.False(guy.isDie);

            Tap(KeyCode.C);
            Assert.Equal(0, guy.mgGuns.anyActiveCount);
            Assert.True(guy.Properties.IsNothing);
            var thrown = Live<ThrowedGun>(g => g.throwedGun == GunsList.uzi);
            Assert.True(thrown.GetComponent<Rigidbody2D>().velocity.x < 0);
        }

        [Fact]
        public void AThirdGunTakesTheHandsInTurnAndThrowsEmptyTheSecondHandFirst()
        {
            var guy = Level();
            Engine.RunSeconds(1);
            Put(guy, 2f);
            Put(guy, 27f, 3.6f);
            // A gun fills hand A first, then hand B.
            Assert.Equal("uzi_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Equal("heavy_gun", guy.mgGuns.ActiveGunNameB);
            Put(guy, -1.5f);
            // A third gun replaces the one in hand A, and the uzi that hand held is dropped as a
            // thrown gun.
            Assert.Equal("shoot_gun", guy.mgGuns.ActiveGunNameA);
            Assert.Equal("heavy_gun", guy.mgGuns.ActiveGunNameB);
            Assert.NotNull(Live<ThrowedGun>(g => g.throwedGun == GunsList.uzi));

            // The first throw empties hand B while hand A keeps shoot_gun; the second throw
            // empties A.
            Tap(KeyCode.C);
            Engine.Frames(10);
            Assert.Null(guy.mgGuns.ActiveGunNameB);
            Assert.Equal("shoot_gun", guy.mgGuns.ActiveGunNameA);
            Tap(KeyCode.C);
            Assert.Equal(0, guy.mgGuns.anyActiveCount);
            Assert.True(guy.Properties.IsNothing);
        }

        [Fact]
        public void GrenadeBoxesFillTheCountThatThrowsSpend()
        {
            var guy = Level();
            var grenade = guy.GetComponentInChildren<Grenade>();
            Put(guy, -7f);
            Assert.True(guy.isStuffGrenade);
            // The box at x -7 gives three grenades, and the HUD shows one icon per grenade.
            Assert.Equal(3, grenade.currentThrowCount);
            Assert.Equal(3, Shown("HUD/UI_Grenade/_granade"));

            Tap(KeyCode.C);
            Assert.True(Engine.RunUntil(() => grenade.currentThrowCount == 2, 30));
            Assert.NotNull(GameObject.Find("grenade_shell"));
            Assert.Equal(2, Shown("HUD/UI_Grenade/_granade"));

            Engine.Build(() => Scenes.Pickup<GrenadeBox>("more", -7f));
            Engine.Frames(3);
            // A second box brings the count back up to 3 and is used up. A third box, arriving
            // when the count is already full, is left lying.
            Assert.Equal(3, grenade.currentThrowCount);
            Assert.Null(GameObject.Find("more"));
            Engine.Build(() => Scenes.Pickup<GrenadeBox>("full", -7f));
            Engine.Frames(3);
            Assert.NotNull(GameObject.Find("full"));
        }
        [Fact]
        public void BootsStompTheWalkerDeadAndBounce()
        {
            var guy = Level();
            var walker = Object.FindObjectOfType<EnemyWalkIdiot>();
            Put(guy, -5f);
            Assert.True(guy.isStuffBoots);
            // The boots at x -5 bring five jumps, shown as one HUD icon each.
            Assert.Equal(5, Shown("HUD/UI_Boots/_jumps"));
            Put(guy, walker.transform.position.x, 3f);
            Assert.True(Engine.RunUntil(() => !walker.gameObject.activeSelf, 50));
            Engine.Frames(3);
            // Landing on the walker from y 3 kills it, throws the guy upward and spends one boot
            // jump, taking the count from 5 to 4.
            Assert.True(guy.body.velocity.y > 0);
            Assert.Equal(4, Shown("HUD/UI_Boots/_jumps"));
            Assert.False(guy.isDie);
        }

        [Fact]
        public void AStompTakesTheHelmetOfTheGuyBelowThenKillsHim()
        {
            var guy = Level();
            Guy other = null;
            // A second player with id 1 is built into the level, wearing a helmet from the start.
            Engine.Build(() => other = Scenes.Player("Guy 2", new Vector2(-3f, 0.6f), 1));
            Engine.Frames(3);
            Assert.True(other.isStuffHelmet);
            Put(guy, -5f);
            other.transform.position = new Vector3(-11f, 0.6f, 0);
            // The first guy, wearing the boots from x -5, is dropped from y 2.5 onto the second
            // guy at x -11.
            Put(guy, -11f, 2.5f);
            Assert.True(Engine.RunUntil(() => !other.isStuffHelmet, 50));
            Assert.False(other.isDie);
            // The first stomp only strips the helmet and leaves the victim blinking; the test then
            // expects it dead within 200 steps.
            Assert.True(other.isBlinking);
            Assert.True(Engine.RunUntil(() => other.isDie, 200));
            Assert.False(guy.isDie);
        }

        [Fact]
        public void TheKnifeStabsTheGuyInFront()
        {
            var guy = Level();
            Guy other = null;
            Engine.Build(() => other = Scenes.Player("Guy 2", new Vector2(-11f, 0.6f), 1));
            // The first guy stands 0.6 units right of the second, at the same height.
            Put(guy, -10.4f);
            guy.GetComponentInChildren<Knife>().isActive = true; // as a versus match with knives (UnlockKnifeAndGrenade)
            Input.Press(KeyCode.X);
            Assert.True(Engine.RunUntil(() => guy.mgAnims.CurrentState == GuyAnim.States.knife, 10));
            Assert.True(Engine.RunUntil(() => other.isDie, 30));
            Input.Release(KeyCode.X);
            Assert.False(guy.isDie);
        }

        [Fact]
        public void JetFuelRunsOutJumpByJumpThenTheJetpackIsThrown()
        {
            var guy = Level();
            Put(guy, -9f);
            Assert.NotNull(guy.mgJet.GetJet);
            // The jetpack at x -9 comes with three fuel units, shown as one HUD icon each.
            Assert.Equal(3, guy.mgJet.fuelCount);
            Assert.Equal(3, Shown("HUD/UI_Fuel/_fuel"));
            // The first Z is a plain jump and spends no fuel. Each later tap spends one unit,
            // giving 2, 1, 0, and pushes the guy upward.
            Tap(KeyCode.Z);
            for (int fuel = 2; fuel >= 0; fuel--)
            {
                Tap(KeyCode.Z);
                Assert.Equal(fuel, guy.mgJet.fuelCount);
                Assert.Equal(fuel, Shown("HUD/UI_Fuel/_fuel"));
                Assert.True(guy.body.velocity.y > 0);
            }
            Engine.Frames(3);
            // At zero fuel, the jetpack is dropped as a jetpack_throw object a few frames later.
            Assert.Null(guy.mgJet.GetJet);
            Assert.NotNull(GameObject.Find("jetpack_throw"));
            Assert.True(Engine.RunUntil(() => guy.IsGrounded, 200));
        }

        [Fact]
        public void ACoinAddsToTheLevelsCoinsAndTheHudCash()
        {
            var guy = Level();
            Assert.Equal("0", World.Find<Text>("HUD/UI_Cash/_count").text);
            Put(guy, 4f);
            // The coin at x 4 is worth 5, which is added to the level's collected coins and to the
            // HUD cash, and the coin object is gone.
            Assert.Equal(5, MapManager.instance.currentCollectedCoins);
            Assert.Equal("5", World.Find<Text>("HUD/UI_Cash/_count").text);
            Assert.Null(GameObject.Find("coin"));
        }

        [Fact]
        public void TheCameraFollowsThePlayerAlongItsLine()
        {
            var guy = Level();
            var cam = CameraLookPlayer.instance.transform;
            Assert.Equal(0f, cam.position.x, 1);
            Put(guy, 26f, 3.6f);
            Engine.RunSeconds(2);
            // x is compared to whole units and y to one decimal. For a guy at (26, 3.6), the
            // camera reaches about x 26 and y 2.
            Assert.Equal(26f, cam.position.x, 0);
            Assert.Equal(2f, cam.position.y, 1);
            Put(guy, -11f);
            Engine.RunSeconds(2);
            // With the guy at x -11, the camera stops at x -8 instead of following it.
            Assert.Equal(-8f, cam.position.x, 1);
        }

        [Fact]
        public void TheHudCountsWhatThePlayerPicksUpWalkingLeft()
        {
            var guy = Level();
            Assert.Equal(0, Shown("HUD/UI_Grenade/_granade") + Shown("HUD/UI_Fuel/_fuel") + Shown("HUD/UI_Boots/_jumps"));
            Input.Press(KeyCode.LeftArrow);
            // By the time the jetpack is held, the helmet, boots and grenades must be held too,
            // each with a full HUD count.
            Assert.True(Engine.RunUntil(() => guy.mgJet.GetJet != null, 200));
            Input.Release(KeyCode.LeftArrow);
            Assert.True(guy.isStuffHelmet && guy.isStuffBoots && guy.isStuffGrenade);
            Assert.Equal(3, Shown("HUD/UI_Grenade/_granade"));
            Assert.Equal(3, Shown("HUD/UI_Fuel/_fuel"));
            Assert.Equal(5, Shown("HUD/UI_Boots/_jumps"));
            Assert.True(World.Find<Animator>("HUD/UI_Boots").GetCurrentAnimatorStateInfo(0).IsName("Boots_visible"));
        }
        [Fact]
        public void TheWalkerBlowsUpNextToThePlayerWhoDiesAndTheLevelStartsAgain()
        {
            var guy = Level();
            Put(guy, 7f);
            Assert.True(Engine.RunUntil(() => guy.isDie, 200));
            Assert.False(guy.GetComponent<Renderer>().enabled);
            Assert.True(Engine.RunUntil(() => World.Find<Animator>("HUD/FADE_start").GetCurrentAnimatorStateInfo(0).IsName("Fade_wait"), 200));
            // The fade reaching Fade_wait leads to the level reloading, which destroys the old
            // guy, so Unity's == null becomes true for it.
            Assert.True(Engine.RunUntil(() => guy == null, 10));
            Engine.Frames(2);
            Assert.Equal("level_1", Application.loadedLevelName);
            Assert.False(Object.FindObjectOfType<Guy>().isDie);
        }
    }
}
