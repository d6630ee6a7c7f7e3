// The enemy kinds, boxes and bosses of the example's Foes.cs, each in an arena against the player built as in the level.
using System;
using System.Linq;
using Calretro.Example;
using Calretro.Game.Anim;
using Calretro.Game.Hit;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Enemys.Box;
using Calretro.Game.Units.Enemys.Thug;
using Calretro.Game.Units.Player;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class FoesTests : IDisposable
    {
        /// <summary>
        /// Fails the test if any error was logged during the run.
        /// </summary>
        public void Dispose() { Assert.Empty(Engine.Errors); }



        static void Hit(Component unit, int power, HitType type = HitType.None, GameObject shooter = null)
        {
            // The hit comes from the left at the unit's own position, with an optional type and
            // shooter. It is delivered by SendMessage, so any OnHit component on that object
            // receives it.
            unit.SendMessage("OnHit", new HitMessage(Vector2.left, unit.transform.position, power, null, 1f, type, shooter));
        }

        /// <summary>
        /// Reads the first AnimSprite found under the unit, so units whose sprite sits on a child
        /// still report their clip.
        /// </summary>
        static string Clip(Component unit) { return unit.GetComponentInChildren<AnimSprite>().CurrentClipName; }

        // the pooled copy of a prefab shown in the world
        static GameObject Shown(string name)
        {
            // FindObjectsOfType returns only active objects, and the extra activeInHierarchy check
            // narrows the search to copies on show. The first match is returned, or null.
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        [Fact]
        public void TheChainsawWalkerChasesAndSawsThePlayerThenDiesUnderHits()
        {
            var guy = World.Arena();
            var saw = World.Add(() => Scenes.Chainsaw(new Vector2(6, 0.6f)));
            // Starting at 6, the walker reaches the player, kills it while playing "attack", and
            // ends left of 2.
            Assert.True(Engine.RunUntil(() => guy.isDie, 300));
            Assert.Equal("attack", Clip(saw));
            Assert.True(saw.transform.position.x < 2f);
            // A hit of power 2 leaves it with energy and one more of power 1 finishes it. It is
            // switched off and "remains" appear where it stood.
            Hit(saw, 2);
            Assert.True(saw.IsEnergy);
            Hit(saw, 1);
            Engine.Frames(2);
            Assert.False(saw.gameObject.activeSelf);
            Assert.Equal(saw.transform.position, Shown("remains").transform.position);

            guy = World.Arena(9); // seen, the player gets on a platform: it keeps under him, slowly
            // After 15 frames the player is lifted onto the platform at (8, 2.5). The walker must
            // then stay below him, walking slowly or idle, without killing him.
            Engine.Build(() => { Scenes.Block("platform", new Vector2(8, 2.5f), new Vector2(4, 0.5f)); saw = Scenes.Chainsaw(new Vector2(5, 0.6f)); });
            Engine.Frames(15);
            guy.transform.position = new Vector3(8, 3.4f, 0);
            Assert.True(Engine.RunUntil(() => saw.isGuyInAboveArea && (Clip(saw) == "walk_slow" || Clip(saw) == "idle"), 100));
            Assert.False(guy.isDie);
        }

        [Fact]
        public void TheThugJumpsTheCrateWhileChasingAndSawsThePlayer()
        {
            var guy = World.Arena();
            EnemyThug thug = null;
            Engine.Build(() => { Scenes.Block("crate", new Vector2(4, 0.25f), new Vector2(1, 0.5f)); thug = Scenes.Thug(new Vector2(7, 0.6f)); });
            // The thug climbs above 1 while crossing the crate at 4, then kills the player left of
            // 3 with its sound playing.
            Assert.True(Engine.RunUntil(() => thug.transform.position.y > 1f, 200));
            Assert.True(Engine.RunUntil(() => guy.isDie, 300));
            Assert.True(thug.transform.position.x < 3f);
            Assert.True(thug.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void TheShooterFiresAtThePlayerItSeesAndTurnsToWhoShootsIt()
        {
            var guy = World.Arena();
            var shooter = World.Add(() => Scenes.Shooter(new Vector2(6, 0.6f)));
            Assert.True(Engine.RunUntil(() => guy.isDie, 200));
            Assert.Contains(Clip(shooter), new[] { "shoot", "waitForShoot" });
            // The shooter kills from where it stands, staying at x 6.
            Assert.Equal(6f, shooter.transform.position.x, 0);

            guy = World.Arena();
            shooter = World.Add(() => Scenes.Shooter(new Vector2(12, 0.6f)));
            // The second shooter faces right, away from the player. A hit naming the player as its
            // shooter must turn it left.
            shooter.direction = Calretro.Game.Unit.UnitBase.SideDirect.right;
            Engine.Frames(10);
            Hit(shooter, 1, HitType.None, guy.gameObject);
            Engine.Frames(5);
            Assert.True(shooter.Direction.x < 0);
            Assert.False(guy.isDie);
        }

        [Fact]
        public void TurretsAimFireAndThrowAtThePlayer()
        {
            foreach (var make in new Func<Component>[] {
                () => Scenes.Turret<EnemyShoot>("turret", new Vector2(6, 0.4f)),
                () => Scenes.Turret<EnemyShootRotate>("turret", new Vector2(6, 3f)),
                () => Scenes.Thrower(new Vector2(6, 0.4f)) })
            {
                // Each maker gets a fresh arena and must kill its player within 300 frames.
                var guy = World.Arena();
                World.Add(make);
                Assert.True(Engine.RunUntil(() => guy.isDie, 300));
            }
        }

        [Fact]
        public void TheRocketmanFliesAtThePlayerAndBlowsUp()
        {
            var guy = World.Arena();
            var rocket = World.Add(() => Scenes.Rocketman(new Vector2(8, 1f)));
            Assert.True(Engine.RunUntil(() => guy.isDie, 200));
            // The rocketman is switched off when it blows up left of 3, and its smoke stays on
            // show.
            Assert.False(rocket.gameObject.activeSelf);
            Assert.True(rocket.transform.position.x < 3f);
            Assert.NotNull(Shown("rocket_smoke"));
        }

        [Fact]
        public void HazardsHurtOnTouchAndWhenTheySeeThePlayer()
        {
            var guy = World.Arena();
            var box = World.Add(() => Scenes.LiveBox(new Vector2(3, 0.5f)));
            // Walking right into the live box at 3 kills the player. The box then breaks under a
            // hit of power 2, leaving "box_parts".
            Input.Press(KeyCode.RightArrow);
            Assert.True(Engine.RunUntil(() => guy.isDie, 100));
            Input.Release(KeyCode.RightArrow);
            Hit(box, 2);
            Engine.Frames(2);
            Assert.False(box.gameObject.activeSelf);
            Assert.NotNull(Shown("box_parts"));

            guy = World.Arena(); // standing on the box: its area reaches beyond its body
            World.Add(() => Scenes.LiveBox(new Vector2(3, 0.5f)));
            guy.transform.position = new Vector3(3, 1.6f, 0);
            Assert.True(Engine.RunUntil(() => guy.isDie, 30));

            // Spikes kill within 10 frames of the player standing on them.
            guy = World.Arena();
            World.Add(() => Scenes.Spikes(new Vector2(2, 0.2f)));
            guy.transform.position = new Vector3(2, 0.6f, 0);
            Assert.True(Engine.RunUntil(() => guy.isDie, 10));

            guy = World.Arena();
            // The watcher idles while the player is away and switches to "attack" once he stands
            // under it at x 6.
            var watcher = World.Add(() => Scenes.Watcher(new Vector2(6, 4f)));
            Engine.Frames(10);
            Assert.Equal("idle", Clip(watcher));
            guy.transform.position = new Vector3(6, 0.6f, 0);
            Assert.True(Engine.RunUntil(() => guy.isDie, 20));
            Assert.Equal("attack", Clip(watcher));

            guy = World.Arena();
            var mine = World.Add(() => Scenes.Mine(new Vector2(4, 0.15f)));
            Engine.Frames(10);
            Assert.True(mine.gameObject.activeSelf);
            // Standing at 2.5, short of the mine at 4, the player is still killed, and the mine is
            // switched off.
            guy.transform.position = new Vector3(2.5f, 0.6f, 0);
            Assert.True(Engine.RunUntil(() => guy.isDie, 100));
            Assert.False(mine.gameObject.activeSelf);
        }

        [Fact]
        public void ABoxFallsOnThePlayerAndBreaksABoxOnABoxFallsWhenTheLowerBreaks()
        {
            var guy = World.Arena();
            var box = World.Add(() => Scenes.Box<Box>("box", new Vector2(0, 6)));
            Assert.True(Engine.RunUntil(() => guy.isDie, 200));
            Engine.Frames(2);
            Assert.False(box.gameObject.activeSelf);
            Assert.NotNull(Shown("box_parts"));

            World.Arena(-5);
            var lower = World.Add(() => Scenes.Box<Box>("lower", new Vector2(3, 2)));
            var upper = World.Add(() => Scenes.Box<Box>("upper", new Vector2(3, 5)));
            // The lower box at 2 falls first and shows its FX_BOX_FELL child, then the stack
            // settles at 0.5 and 1.5.
            Assert.True(Engine.RunUntil(() => On(lower, Box.FX_BOX_FELL), 50));
            Engine.RunSeconds(2);
            Assert.Equal(0.5f, lower.transform.position.y, 1);
            Assert.Equal(1.5f, upper.transform.position.y, 1);
            // Breaking the lower box drops the upper one below 0.6 without breaking it.
            Hit(lower, 2);
            Assert.True(Engine.RunUntil(() => upper.transform.position.y < 0.6f, 200));
            Assert.True(upper.gameObject.activeSelf);
        }

        [Fact]
        public void BoxCrushCrushesTheWalkerAndThePlayerUnderItAndStopsOnTheGround()
        {
            var guy = World.Arena(-5);
            var walker = World.Add(() => Scenes.Kamikaze(new Vector2(5, 0.6f)));
            var crush = World.Add(() => Scenes.Box<BoxCrush>("crush", new Vector2(5, 6)));
            // The crushing box at 5 falls on the walker below it, leaving "remains_crushed", and
            // comes to rest below 0.6. A second one dropped at -5 kills the player.
            Assert.True(Engine.RunUntil(() => !walker.gameObject.activeSelf, 200));
            Assert.NotNull(Shown("remains_crushed"));
            Assert.True(Engine.RunUntil(() => crush.transform.position.y < 0.6f, 200));
            Engine.Build(() => Scenes.Box<BoxCrush>("crush2", new Vector2(-5, 6)));
            Assert.True(Engine.RunUntil(() => guy.isDie, 200));
        }

        [Fact]
        public void TheCrusherCrushesThePlayerAgainstTheFloorNotInTheAir()
        {
            var guy = World.Arena(5);
            var crusher = World.Add(() => Scenes.Crusher(new Vector2(5, 4)));
            // The wait stops on either condition, and the assertion after it requires the death. A
            // crusher that reaches 1.6 without killing fails the test.
            Assert.True(Engine.RunUntil(() => guy.isDie || crusher.transform.position.y < 1.6f, 100)); // it comes down on the player under it
            Assert.True(guy.isDie);
        }

        [Fact]
        public void SteppingOnTheStoneLetsOutItsWalkerThenTheStoneBreaks()
        {
            var guy = World.Arena();
            var stone = World.Add(() => Scenes.StepStone(new Vector2(3, 0.5f)));
            Engine.Frames(10);
            // No walker is shown until the player steps on the stone. It then appears, the stone
            // breaks, and the walker kills the player.
            Assert.Null(Shown("enemy_walk"));
            guy.transform.position = new Vector3(3, 1.6f, 0);
            Assert.True(Engine.RunUntil(() => Shown("enemy_walk") != null, 50));
            Assert.True(Engine.RunUntil(() => !stone.gameObject.activeSelf, 100));
            Assert.True(Engine.RunUntil(() => guy.isDie, 300));
        }

        [Fact]
        public void TheSpringThrowsThePlayerAndAWalkerUp()
        {
            var guy = World.Arena(-8);
            // Both springs throw with speed (0, 12): one at 3 for the player, one at 20 under the
            // walker. Both must rise above 3 within the same 100 frames.
            Engine.Build(() => { Scenes.Box<BoxSpring>("spring", new Vector2(3, 0.5f)).springSpeed = new Vector2(0, 12); Scenes.Box<BoxSpring>("spring", new Vector2(20, 0.5f)).springSpeed = new Vector2(0, 12); });
            var walker = World.Add(() => Scenes.Kamikaze(new Vector2(20, 1.6f)));
            Engine.Frames(10);
            guy.transform.position = new Vector3(3, 1.6f, 0);
            Assert.True(Engine.RunUntil(() => guy.transform.position.y > 3f && walker.transform.position.y > 3f, 100));
        }

        [Fact]
        public void TheBeltCarriesThePlayerAndABox()
        {
            var guy = World.Arena(8);
            // The belt at 10 runs at 0.05. In 0.6 s it carries the player past 9 and the box
            // dropped at 11 past 11.5.
            World.Add(() => Scenes.Belt(new Vector2(10, 0.25f), 0.05f));
            var box = World.Add(() => Scenes.Box<Box>("box", new Vector2(11, 3)));
            guy.transform.position = new Vector3(8, 1.1f, 0);
            Engine.RunSeconds(0.6f);
            Assert.True(guy.transform.position.x > 9f);
            Assert.True(box.transform.position.x > 11.5f);
        }

        [Fact]
        public void TheFloaterWandersInItsArea()
        {
            World.Arena();
            var floater = World.Add(() => Scenes.Floater(new Vector2(5, 4)));
            float minX = 5, maxX = 5, minY = 4, maxY = 4;
            // Over 300 frames the floater's extremes are tracked. It must roam more than 1 on some
            // axis yet stay within 2.5 of x 5 and 2 of y 4.
            for (int i = 0; i < 300; i++)
            {
                Engine.Frame();
                var p = floater.transform.position;
                minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x); minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
            }
            Assert.True(maxX - minX > 1f || maxY - minY > 1f);
            Assert.True(minX > 2.5f && maxX < 7.5f && minY > 2f && maxY < 6f);
        }

        // Runs until the unit plays the clip.
        static bool Plays(Component unit, string clip, int frames = 1000)
        {
            // Gives up after the given number of frames, 1000 by default.
            return Engine.RunUntil(() => Clip(unit) == clip, frames);
        }

        [Fact]
        public void BossL4ShootsChargesIntoTheWallIsDizzyTiresAtHalfEnergyAndDies()
        {
            var guy = World.Arena(5);
            var boss = World.Add(() => Scenes.L4Boss(new Vector2(10, 1.1f)));
            Assert.True(Engine.RunUntil(() => guy.isDie, 400));

            // In the first part the player stands within reach at 5 and is killed. In this part he
            // is at -1, so the whole cycle can run.
            guy = World.Arena(-1); // seen from behind the arena's left wall, out of reach
            boss = World.Add(() => Scenes.L4Boss(new Vector2(10, 1.1f)));
            Assert.True(Plays(boss, "Attack_Normal"));
            Assert.True(Plays(boss, "Run"));
            Assert.True(Plays(boss, "HitWall"));
            // The charge ends at the wall left of 4, followed by "Dizzy" and bullets.
            Assert.True(boss.transform.position.x < 4f);
            Assert.True(Plays(boss, "Dizzy"));
            Assert.True(Engine.RunUntil(() => Shown("enemy_bullet") != null, 50));
            // Twelve hits of power 1 bring on "Energy_down" within 10 frames. A hit of 8 still
            // leaves energy and "Attack_Power" follows; a second hit of 8 finishes the boss.
            for (int i = 0; i < 12; i++) Hit(boss, 1);
            Assert.True(Plays(boss, "Energy_down", 10));
            Hit(boss, 8);
            Assert.True(boss.IsEnergy);
            Assert.True(Plays(boss, "Attack_Power"));
            Hit(boss, 8);
            Engine.Frames(2);
            Assert.False(boss.gameObject.activeSelf);
            Assert.NotNull(Shown("remains"));
            Assert.False(guy.isDie);
        }

        /// <summary>
        /// Unlike the other test file's On, this one searches below the given unit by
        /// Transform.Find. It is true only when the child exists and is active in the hierarchy.
        /// </summary>
        static bool On(Component root, string path)
        {
            var t = root.transform.Find(path);
            return t != null && t.gameObject.activeInHierarchy;
        }

        [Fact]
        public void BossL4SawsThePlayerBesideItOnTheSideItFaces()
        {
            // At 10.6, right beside the boss at 12, the player is sawn with "attack" and no bullet
            // is fired.
            var guy = World.Arena(10.6f);
            var boss = World.Add(() => Scenes.L4Boss(new Vector2(12, 1.1f)));
            Assert.True(Plays(boss, "attack", 100));
            Assert.True(Engine.RunUntil(() => guy.isDie, 100));
            Assert.Null(Shown("enemy_bullet"));
        }

        [Fact]
        public void BossL2StartsWhenThePlayerComesInDrillsTheWallGoesMadAndBlowsUp()
        {
            var guy = World.Arena();
            var boss = World.Add(() => Scenes.L2Boss(30));
            Engine.RunSeconds(1);
            // Before the player comes in, the boss stays at 30. Standing at 9 brings up the gate.
            Assert.Equal(30f, boss.transform.position.x);
            guy.transform.position = new Vector3(9, 0.6f, 0);
            Assert.True(Engine.RunUntil(() => Shown("gate") != null, 10));
            guy.transform.position = new Vector3(6, 0.6f, 0);
            Assert.True(Engine.RunUntil(() => boss.transform.position.x < 20f, 600));
            // The top drill takes a hit of 3. The boss then charges and drops rocks, pulling back
            // past 30.5.
            Hit(boss.transform.Find("main/drill_main/drill_top"), 3);
            Assert.True(Engine.RunUntil(() => On(boss, "track/charge_fx"), 400));
            Assert.True(Engine.RunUntil(() => Shown("drop_rocks") != null, 300));
            Assert.True(boss.transform.position.x > 30.5f);
            // Breaking the bottom drill shows the back engine and removes the drill. Hitting the
            // engine leaves "wreck", with the boss at 20 and its main part gone.
            Hit(boss.transform.Find("main/drill_main/drill_bottom"), 3);
            Assert.True(Engine.RunUntil(() => On(boss, "main/back_engine"), 800));
            Assert.False(On(boss, "main/drill_main"));
            Hit(boss.transform.Find("main/back_engine/engine"), 3);
            Assert.True(Engine.RunUntil(() => Shown("wreck") != null, 800));
            Assert.Equal(20f, boss.transform.position.x, 0);
            Assert.False(On(boss, "main"));
            Assert.False(guy.isDie);
        }

        [Fact]
        public void BossL7WakesWhenTheGeneratorBreaksRisesAttacksComesDownForItsHoldersAndBlowsUp()
        {
            var guy = World.Arena(20);
            var machine = World.Add(() => Scenes.L7Boss(20));
            Engine.RunSeconds(1);
            // Before the generator breaks, the machine stays at y 3.
            Assert.Equal(3f, machine.transform.position.y);
            Hit(GameObject.Find("generator").transform, 2);
            Assert.True(Engine.RunUntil(() => guy.isDie, 120)); // its engine's beam burns the player under it as it rises

            guy = World.Arena(-8); // out of reach
            machine = World.Add(() => Scenes.L7Boss(20));
            var m = machine.transform;
            // at tests the first-layer animator state of a named child. atBottom also requires the
            // machine below y 2.1 with its lower part open.
            Func<string, string, bool> at = (path, state) => m.Find(path).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
            Func<bool> atBottom = () => at("down", "downpart_open") && m.position.y < 2.1f;
            Hit(GameObject.Find("generator").transform, 2);
            Assert.True(Engine.RunUntil(() => at("down", "downpart_closed"), 100));
            Assert.True(Engine.RunUntil(() => m.position.y > 6f, 300));
            Assert.True(Engine.RunUntil(() => On(machine, "down/guns/turrets/turrLeft/turretL"), 300));
            // Both turrets take hits of 3 and leave a wreck. Each exhaust hit brings the machine
            // down, and it must go down once per holder. The second holder hit ends it within 10
            // frames, and the boss wreck is shown.
            Hit(m.Find("down/guns/turrets/turrLeft/turretL"), 3);
            Hit(m.Find("down/guns/turrets/turrRight/turretR"), 3);
            Assert.True(Engine.RunUntil(() => Shown("turret_wreck(Clone)") != null, 100));
            Assert.True(Engine.RunUntil(() => at("down/guns/guns", "guns_on"), 1000)); // triple cannon, energy balls or laser
            Hit(m.Find("down/engine/exhaust"), 3);
            Assert.True(Engine.RunUntil(atBottom, 1500));
            Hit(m.Find("down/holders/holderL"), 3);
            Assert.True(Engine.RunUntil(() => On(machine, "down/guns/liser shock/top") || On(machine, "down/guns/side_lasers"), 1500));
            Hit(m.Find("down/engine/exhaust"), 3);
            Assert.True(Engine.RunUntil(atBottom, 1500));
            Hit(m.Find("down/holders/holderR"), 3);
            Assert.True(Engine.RunUntil(() => !machine.gameObject.activeSelf, 10));
            Assert.NotNull(Shown("boss_l7_wreck(Clone)"));
            Assert.False(guy.isDie);
        }

        [Fact]
        public void HitsFlashTakeEnergyByTheirPowerAndTheRemainsFollowTheKindOfHit()
        {
            World.Arena(-8);
            var saws = new[] { 10f, 14f, 18f }.Select(x => World.Add(() => Scenes.Chainsaw(new Vector2(x, 0.6f)))).ToArray();
            // The material is read before the hit. The flash is on right after the hit and off
            // again 1.1 s later.
            var flash = saws[0].transform.Find("sprite").GetComponent<Renderer>().material;
            Engine.Frames(2);
            Hit(saws[0], 1);
            Assert.Equal(Enemy.SHADER_FLASHAMOUNT_ON, flash.GetFloat("_FlashAmount"));
            Engine.RunSeconds(1.1f);
            Assert.Equal(Enemy.SHADER_FLASHAMOUNT_OFF, flash.GetFloat("_FlashAmount"));
            var hits = new[] { HitType.None, HitType.Crush, HitType.Explosion };
            // Each saw gets a hit of 1 first and keeps energy. The second hit has power 1 for the
            // plain type and 2 for crush and explosion. The remains match the type: plain, crushed
            // or burnt.
            for (int i = 0; i < 3; i++) { Hit(saws[i], 1, hits[i]); Assert.True(saws[i].IsEnergy); Hit(saws[i], i == 0 ? 1 : 2, hits[i]); }
            Engine.Frames(2);
            Assert.All(saws, s => Assert.False(s.gameObject.activeSelf));
            foreach (var name in new[] { "remains", "remains_crushed", "remains_burnt" }) Assert.NotNull(Shown(name));
            var shooter = World.Add(() => Scenes.Shooter(new Vector2(30, 0.6f)));
            // With indestructible set, even a hit of 100 leaves the shooter active.
            shooter.indestructible = true;
            Engine.Frames(2);
            Hit(shooter, 100);
            Engine.Frames(2);
            Assert.True(shooter.gameObject.activeSelf);
        }

        [Fact]
        public void GroundBetweenHidesThePlayerFromTheShooter()
        {
            var guy = World.Arena();
            World.Add(() => Scenes.Shooter(new Vector2(6, 0.6f)));
            // The block at 3 keeps the shooter at 6 from killing the player for 3 s. Once it is
            // switched off, the shooter kills.
            var wall = World.Add(() => Scenes.Block("wall", new Vector2(3, 1), new Vector2(0.5f, 2)));
            Engine.RunSeconds(3);
            Assert.False(guy.isDie);
            wall.gameObject.SetActive(false);
            Assert.True(Engine.RunUntil(() => guy.isDie, 200));
        }

        [Fact]
        public void ACrushingBoxBreaksAPlainBoxButStandsOnANoCrushBox()
        {
            World.Arena(-8);
            Box plain = null, noCrush = null;
            BoxCrush first = null, second = null;
            Engine.Build(() =>
            {
                plain = Scenes.Box<Box>("plain", new Vector2(3, 0.5f));
                noCrush = Scenes.Box<Box>("no_crush", new Vector2(6, 0.5f));
                noCrush.isNoCrush = true;
                first = Scenes.Box<BoxCrush>("crush", new Vector2(3, 5));
                second = Scenes.Box<BoxCrush>("crush", new Vector2(6, 5));
                // Both crushing boxes crush on their first fall. The one at 3 breaks the plain box
                // and rests at 0.5. The one at 6 stands on the no-crush box at 1.5, which stays
                // active.
                first.crushOnInitFall = second.crushOnInitFall = true;
            });
            Engine.RunSeconds(3);
            Assert.False(plain.gameObject.activeSelf);
            Assert.Equal(0.5f, first.transform.position.y, 1);
            Assert.True(noCrush.gameObject.activeSelf);
            Assert.Equal(1.5f, second.transform.position.y, 1);
        }

        [Fact]
        public void ABoxWithAChildWithoutASpriteFallsAsAnyBox()
        {
            World.Arena(-5);
            // A "hinge" child without a sprite is added under the box, which must still land at
            // 0.5.
            var box = World.Add(() => { var b = Scenes.Box<Box>("box", new Vector2(3, 4)); Scenes.Obj("hinge", b.transform); return b; });
            Engine.RunSeconds(2);
            Assert.Equal(0.5f, box.transform.position.y, 1);
        }

        [Fact]
        public void TheShooterSeesThePlayerInTheOpenThoughACloserOneHidesBehindAWall()
        {
            var guy = World.Arena();
            // A second player at 9 stands in the open beyond the wall at 8, which is closer. The
            // shooter at 6 must still detect a player and face left.
            Engine.Build(() => { Scenes.Player("Guy2", new Vector2(9, 0.6f), 1); Scenes.Block("wall", new Vector2(8, 1), new Vector2(0.5f, 2)); });
            var shooter = World.Add(() => Scenes.Shooter(new Vector2(6, 0.6f)));
            Engine.Frames(10);
            Assert.True(shooter.isGuyOnDetectionArea);
            Assert.True(shooter.Direction.x < 0);
        }

        [Fact]
        public void TheShooterFacingRightHasThePlayerJustBeforeItInFront()
        {
            World.Arena(7);
            var shooter = World.Add(() => Scenes.Shooter(new Vector2(6, 0.6f)));
            // Facing right with the player at 7, just past it, the shooter must count the player
            // as in front.
            shooter.direction = Calretro.Game.Unit.UnitBase.SideDirect.right;
            Engine.Frames(10);
            Assert.True(shooter.IsGuyInFront);
        }

        [Fact]
        public void BossL7ShowsItsTripleCannonPickedAfterALongMove()
        {
            World.Arena(-8);
            // selectGun 1 picks the gun whose "1_triple" unit must be active once the guns open.
            // The move time is fixed at 3 s for both min and max.
            var machine = World.Add(() => { var b = Scenes.L7Boss(20); b.attack.selectGun = 1; b.randomSmoothMove.timeMoveMin = b.randomSmoothMove.timeMoveMax = 3f; return b; });
            var m = machine.transform;
            Hit(GameObject.Find("generator").transform, 2);
            Assert.True(Engine.RunUntil(() => On(machine, "down/guns/turrets/turrLeft/turretL"), 600));
            Hit(m.Find("down/guns/turrets/turrLeft/turretL"), 3);
            Hit(m.Find("down/guns/turrets/turrRight/turretR"), 3);
            Assert.True(Engine.RunUntil(() => m.Find("down/guns/guns").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("guns_on"), 1000));
            Assert.True(On(machine, "down/guns/guns/1_triple/unit"));
        }
    }
}
