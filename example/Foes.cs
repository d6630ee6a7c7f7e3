// The enemies, boxes and bosses as their prefabs hold them, each a method the test arenas call, and the scene
// "level_foes" (`dotnet run --project example -- level_foes`) that puts every enemy and box kind in a player's way.
using System;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.Bullets;
using Calretro.Game.Fx;
using Calretro.Game.Guns;
using Calretro.Game.Hit;
using Calretro.Game.Sound;
using Calretro.Game.Units;
using Calretro.Game.Units.Belt;
using Calretro.Game.Units.Bosses.L2;
using Calretro.Game.Units.Bosses.L2.Main;
using Calretro.Game.Units.Bosses.L4;
using Calretro.Game.Units.Bosses.L7;
using Calretro.Game.Units.Bosses.L7.Guns;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Enemys.Box;
using Calretro.Game.Units.Enemys.Thug;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;
using BoxUnit = Calretro.Game.Units.Enemys.Box.Box;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        const int LayerUnits = 9;
        static Transform ground;

        // Walking right from 0 the player takes a gun at 2 and meets each kind in turn: a shooter (16), a thug (30), a
        // chainsaw walker (46), a thrower (60), a mine (70), a live box (80), a rocketman (90), a stepping stone with a
        // walker in it (100), a crushing box on a box (110), a belt under a floating blade (118-124), a spring (130) up to
        // a ledge (132-136) facing a watcher and a turret on a beam, spikes at the ledge's foot and, at 156, a crusher that
        // comes down on who stands under it.
        static void LevelFoes()
        {
            Arena(0, 165);
            FloorGun(GunsList.uzi, new Vector2(2, 0.15f));
            Shooter(new Vector2(16, 0.6f), true);
            Thug(new Vector2(30, 0.6f));
            Chainsaw(new Vector2(46, 0.6f));
            Thrower(new Vector2(60, 0.4f));
            Mine(new Vector2(70, 0.15f));
            LiveBox(new Vector2(80, 0.5f));
            Rocketman(new Vector2(90, 1f));
            StepStone(new Vector2(100, 0.5f));
            Box<BoxUnit>("box", new Vector2(110, 0.5f));
            Box<BoxCrush>("crush_box", new Vector2(110, 1.5f));
            Belt(new Vector2(121, 0.25f), 0.05f);
            Floater(new Vector2(121, 3.5f));
            Box<BoxSpring>("spring", new Vector2(130, 0.5f)).springSpeed = new Vector2(0, 12);
            Block("ledge", new Vector2(134, 1.5f), new Vector2(4, 3));
            Spikes(new Vector2(137, 0.2f));
            Watcher(new Vector2(143, 3.6f));
            Block("beam", new Vector2(148, 2.75f), new Vector2(1, 0.5f));
            Turret<EnemyShootRotate>("turret", new Vector2(148, 3.4f));
            Crusher(new Vector2(156, 4));
            LevelCamera(158);
        }

        // Ground from -10 to right between two walls, the player at x, the pool: what every arena stands on.
        public static Guy Arena(float x = 0, float right = 40)
        {
            Stage();
            ground = Block("ground", new Vector2((right - 10) / 2, -0.5f), new Vector2(right + 12, 1));
            Block("wall_left", new Vector2(-10.5f, 6), new Vector2(1, 12));
            Block("wall_right", new Vector2(right + 0.5f, 6), new Vector2(1, 12));
            return Player("Guy", new Vector2(x, 0.6f));
        }

        // One prefab of a name for the whole scene.
        static GameObject Shared(string name, Func<GameObject> make)
        {
            var t = prefabs.Find(name);
            return t != null ? t.gameObject : make();
        }

        // What is left of a unit (its die prefabs), shown where it died.
        static GameObject Remains(string name)
        {
            return Shared(name, () => Prefab(name, 0, typeof(SpriteRenderer)));
        }

        // An explosion that hits what is on its layers around it once.
        static GameObject Blast(string name, float radius, params string[] layers)
        {
            return Shared(name, () =>
            {
                var blast = Prefab(name, 0, typeof(FxExplosion)).GetComponent<FxExplosion>();
                blast.radius = radius;
                blast.updateTime = 0.02f;
                blast.liveTime = 0.1f;
                blast.layers = layers;
                return blast.gameObject;
            });
        }

        static GameObject EnemyBullet()
        {
            return Shared("enemy_bullet", () =>
            {
                var go = Prefab("enemy_bullet", 0, typeof(NormalBullet));
                Obj(NormalBullet.BULLET_SPRITE, go.transform, typeof(SpriteRenderer));
                var bullet = go.GetComponent<NormalBullet>();
                bullet.speed = bullet.speedMin = 8f;
                bullet.liveTime = bullet.liveTimeMin = 2f;
                bullet.hitRay = 0.2f;
                bullet.layers = new[] { "Ground", "Player" };
                return go;
            });
        }

        static T Dies<T>(T enemy, int energy) where T : EnemyDieDirect
        {
            enemy.energy = energy;
            enemy.diePrefabNormal = enemy.diePrefabFire = enemy.diePrefabCut = Remains("remains");
            enemy.diePrefabExplo = enemy.diePrefabTouch = Remains("remains_burnt");
            enemy.diePrefabCrush = Remains("remains_crushed");
            return enemy;
        }

        // A walker: body on the Enemy layer, its clips, the sprite (flashes when hit) and two feet at the bottom corners.
        static T Walker<T>(string clip, Vector2 position, int energy = 3) where T : EnemyWalk
        {
            var go = Obj(clip, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AnimSprite));
            go.layer = LayerEnemy;
            go.transform.position = position;
            go.GetComponent<Rigidbody2D>().gravityScale = 2f;
            go.GetComponent<Rigidbody2D>().freezeRotation = true;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
            go.GetComponent<AnimSprite>().animationName = "Anim/" + clip;
            Obj("sprite", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Sprites/Diffuse Flash"));
            Child("footLeft", go.transform, -0.3f, -0.5f);
            Child("footRight", go.transform, 0.3f, -0.5f);
            var enemy = go.AddComponent<T>();
            enemy.moveSpeed = 2f;
            enemy.footDistance = 0.1f;
            return Dies(enemy, energy);
        }

        // A hurting area (saw, spikes, beam): kills the player that touches its box.
        static T Hazard<T>(string name, Transform parent, float x, float y, Vector2 size, HitType hit) where T : EnemyStatic
        {
            var go = Child(name, parent, x, y, typeof(BoxCollider2D));
            go.GetComponent<BoxCollider2D>().size = size;
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            var hazard = go.AddComponent<T>();
            hazard.hitType = hit;
            return hazard;
        }

        static void Saws(Transform walker)
        {
            Hazard<EnemyStatic>("sawLeft", walker, -1f, 0, new Vector2(1f, 0.6f), HitType.Cut);
            Hazard<EnemyStatic>("sawRight", walker, 1f, 0, new Vector2(1f, 0.6f), HitType.Cut);
        }

        static void SoundFx(GameObject unit)
        {
            unit.AddComponent<AudioSource>().playOnAwake = false;
            unit.AddComponent<EnemySoundFX>().audios = new[] { new EnemySoundFX.AudioEnemy { type = EnemySoundFX.SoundType.attack,
                clip = AudioClip.Create("saw", 4410, 1, 44100, false) } };
        }

        public static EnemyWalkChainsaw Chainsaw(Vector2 position)
        {
            var enemy = Walker<EnemyWalkChainsaw>("enemy_chainsaw", position);
            enemy.aboveArea = new EnemyWalkAndAbove.AboveArea { center = new Vector2(0, 3), size = new Vector2(8, 3) };
            Saws(enemy.transform);
            return enemy;
        }

        // The thug jumps over what stands in its way while it chases: its eye looks for room above the obstacle.
        public static EnemyThug Thug(Vector2 position)
        {
            var enemy = Walker<EnemyThug>("enemy_thug", position, 5);
            Saws(enemy.transform);
            SoundFx(enemy.gameObject);
            var eye = Obj("jump_eye", enemy.transform, typeof(JumpEye));
            eye.GetComponent<JumpEye>().jumpLayers = new[] { "Ground" };
            foreach (var x in new[] { -1.5f, 1.5f })
                Child(x < 0 ? "left" : "right", eye.transform, x, 1.5f, typeof(JumpEyeZone)).GetComponent<JumpEyeZone>().area =
                    new JumpEyeZone.JumpArea { size = new Vector2(1, 0.8f) };
            return enemy;
        }

        // A walking shooter: its shoot points per side ("left gun1"... with two guns), bullets that hit the player.
        public static EnemyWalkShoot Shooter(Vector2 position, bool twoGuns = false)
        {
            var enemy = Walker<EnemyWalkShoot>(twoGuns ? "enemy_walk_shoot_two" : "enemy_walk_shoot", position);
            var points = Obj("shootPoints", enemy.transform).transform;
            foreach (var side in new[] { "left", "right" })
                foreach (var gun in twoGuns ? new[] { " gun1", " gun2" } : new[] { "" })
                    Child(side + gun, points, side == "left" ? -0.6f : 0.6f, gun == " gun2" ? -0.1f : 0.1f).transform.localRotation =
                        Quaternion.Euler(0, 0, side == "left" ? 180f : 0f);
            enemy.bullet = EnemyBullet();
            SoundFx(enemy.gameObject);
            return enemy;
        }

        // The kamikaze walker of the level (Level.cs); crushed, it leaves its remains.
        public static EnemyWalkIdiot Kamikaze(Vector2 position)
        {
            var walker = Walker(position);
            walker.diePrefabCrush = Remains("remains_crushed");
            return walker;
        }

        // A turret: body, its arm with the shoot point and the flash ("showme"); T picks how it aims and fires.
        public static T Turret<T>(string name, Vector2 position, Transform parent = null) where T : EnemyShoot
        {
            var go = Child(name, parent, position.x, position.y, typeof(BoxCollider2D), typeof(SpriteRenderer));
            go.layer = LayerEnemy;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            Obj("sprite", go.transform, typeof(SpriteRenderer));
            var arm = Obj("arm", go.transform, typeof(SpriteRenderer)).transform;
            Child("point", arm, -0.6f, 0);
            Obj("showme", arm, typeof(SpriteRenderer));
            var turret = Dies(go.AddComponent<T>(), 3);
            turret.range = 10f;
            turret.width = 6f;
            turret.shootRepeat = 1f;
            turret.bullet = EnemyBullet();
            return turret;
        }

        // The thrower's bomb: thrown on a curve at the player, it blows up a second later.
        public static EnemyShootThrow Thrower(Vector2 position)
        {
            var thrower = Turret<EnemyShootThrow>("thrower", position);
            thrower.gameObject.AddComponent<AnimSprite>().animationName = "Anim/enemy_throw";
            thrower.bullet = Bomb();
            return thrower;
        }

        // Flies at the player it sees, trailing smoke, and blows up at it.
        public static EnemyRocketman Rocketman(Vector2 position)
        {
            var go = Obj("rocketman", null, typeof(BoxCollider2D), typeof(SpriteRenderer));
            go.layer = LayerEnemy;
            go.transform.position = position;
            Obj("sprite", go.transform);
            var rocket = Dies(go.AddComponent<EnemyRocketman>(), 1);
            rocket.speed = 4f;
            rocket.wave = new EnemyRocketman.Wave(0.2f, 180f);
            rocket.smoke = new EnemyRocketman.Smoke(Shared("rocket_smoke", () => Prefab("rocket_smoke", 0, typeof(FxFollow))), new Vector2(0.5f, 0));
            rocket.diePrefabNormal = Blast("rocket_blast", 1.5f, "Player");
            return rocket;
        }

        // Blinks when the player comes near, then blows up.
        public static Mine Mine(Vector2 position)
        {
            var go = Obj("mine", null, typeof(BoxCollider2D));
            go.layer = LayerEnemy;
            go.transform.position = position;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.3f);
            Obj("sprite", go.transform, typeof(SpriteRenderer)).SetActive(false);
            var mine = go.AddComponent<Mine>();
            mine.energy = 1;
            mine.timeBlink = 0.05f;
            mine.blinkCount = 10;
            mine.destroyPrefab = Blast("mine_blast", 2f, "Player", "Enemy");
            return mine;
        }

        public static EnemyStatic Spikes(Vector2 position)
        {
            var spikes = Hazard<EnemyStatic>("spikes", null, position.x, position.y, new Vector2(2, 0.4f), HitType.Cut);
            spikes.instantKill = true;
            return spikes;
        }

        // A live wire box: a solid body in its hazard's area, a little wider, so it hurts on touch; breaks under bullets.
        public static EnemySimpleBox LiveBox(Vector2 position)
        {
            var box = Hazard<EnemySimpleBox>("live_box", null, position.x, position.y, new Vector2(1.4f, 1.4f), HitType.Fire);
            box.gameObject.layer = LayerEnemy;
            Child("body", box.transform, 0, 0, typeof(BoxCollider2D)).layer = LayerUnits;
            box.energy = 2;
            box.diePrefabNormal = Remains("box_parts");
            return box;
        }

        // An eye on the ceiling: while it sees the player it burns the column under it.
        public static EnemyWatcher Watcher(Vector2 position)
        {
            var go = Obj("watcher", null, typeof(BoxCollider2D));
            go.layer = LayerEnemy;
            go.transform.position = position;
            Obj("anim", go.transform, typeof(SpriteRenderer), typeof(AnimSprite)).GetComponent<AnimSprite>().animationName = "Anim/enemy_watcher";
            Hazard<EnemyStatic>("hit", go.transform, 0, -position.y * 0.5f, new Vector2(1, position.y), HitType.Fire);
            var watcher = Dies(go.AddComponent<EnemyWatcher>(), 3);
            watcher.rectArea = false;
            watcher.range = position.y + 0.5f;
            return watcher;
        }

        // A box on the Units layer with its pictures (one shown at random) and the dust it raises landing; falls when it has gravity.
        public static T Box<T>(string name, Vector2 position, bool gravity = true) where T : BoxUnit
        {
            var go = Obj(name, null, typeof(BoxCollider2D));
            go.layer = LayerUnits;
            go.transform.position = position;
            Obj("wood", go.transform, typeof(SpriteRenderer));
            Obj("metal", go.transform, typeof(SpriteRenderer));
            Obj(BoxUnit.FX_BOX_FELL, go.transform).SetActive(false);
            if (typeof(T) == typeof(BoxSpring))
            {
                go.AddComponent<Animation>().clip = AnimationClip.Create("spring", 0.2f);
                go.AddComponent<AudioSource>().playOnAwake = false;
                go.AddComponent<SoundVolume>();
            }
            var box = go.AddComponent<T>();
            box.energy = 2;
            box.usedGravity = gravity;
            box.destroyPrefab = Remains("box_parts");
            box.destroyPrefabTime = 1f;
            return box;
        }

        // A stepping stone: the unit it hides comes out above it when the player steps on it, then it breaks.
        public static BoxStep StepStone(Vector2 position)
        {
            var stone = Box<BoxStep>("step_stone", position, false);
            var walker = Walker(position + new Vector2(0, 2));
            walker.transform.SetParent(prefabs, false);
            stone.units = new[] { new BoxStep.InOutUnit { unit = walker.gameObject, unitPosition = new Vector2(1.5f, 0.6f), timeToShow = 0.3f } };
            stone.destroyTimeWhenStep = 1f;
            return stone;
        }

        // A crusher hung on its arm: when the player comes under it, the arm (the prefab's animation) brings it down to the
        // floor; what it meets on the ground between it and the floor is crushed.
        public static BoxCrushStatic Crusher(Vector2 position)
        {
            var arm = Child("crusher_arm", null, position.x, position.y);
            var go = Obj("crusher", arm.transform, typeof(BoxCollider2D));
            go.layer = LayerGround;
            go.GetComponent<BoxCollider2D>().size = new Vector2(2, 1);
            var crusher = go.AddComponent<BoxCrushStatic>();
            crusher.indestructible = true;
            crusher.colliArea = new BoxCrushStatic.AreaCollision { offset = new Vector2(0, -0.6f), size = new Vector2(2, 0.3f) };
            crusher.secondCrashTarget = new[] { new BoxCrushStatic.CrashZone { unit = ground, targetsHit = new BoxCrushStatic.TargetHit[0] } };
            var move = arm.AddComponent<FxFollowToPos>();
            move.enabled = false;
            move.isLocalTarget = true;
            move.targetPosition = new Vector2(0, 0.5f - position.y);
            move.speed = 3;
            move.moveType = FxFollowThePlayer.MoveType.line;
            var under = arm.AddComponent<FxTriggerGuy>();
            under.areaStart = new Vector2(-1, -position.y);
            under.areaEnd = new Vector2(1, 2 - position.y);
            under.actives = new[] { new FxTriggerBase.ActionObject { component = FxTriggerBase.ComponentType.Script, action = FxTriggerBase.ActionType.turnOn, target = arm } };
            return crusher;
        }

        // A conveyor: carries what stands on it.
        public static BeltElevator Belt(Vector2 position, float speed)
        {
            var go = Obj("belt", null, typeof(BoxCollider2D));
            go.layer = LayerGround;
            go.tag = Tags.TAG_BELT;
            go.transform.position = position;
            go.GetComponent<BoxCollider2D>().size = new Vector2(6, 0.5f);
            var belt = go.AddComponent<BeltElevator>();
            belt.beltSpeed = new Vector2(speed, 0);
            belt.layers = new[] { "Items" };
            belt.areaUnitCollision = new BeltElevator.AreaUnitCollision { center = new Vector2(0, 0.4f), size = new Vector2(6, 0.3f) };
            return belt;
        }

        // A floating blade that wanders in its area.
        public static MoveZoneRandom Floater(Vector2 position)
        {
            var go = Obj("floater", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer));
            go.transform.position = position;
            go.GetComponent<Rigidbody2D>().isKinematic = true;
            var move = go.AddComponent<MoveZoneRandom>();
            move.speedMin = 1f;
            move.speedMax = 2f;
            move.agnleMin = 10f;
            move.angleMax = 60f;
            move.currentSpeedTimeMin = move.currentAngleTimeMin = 0.5f;
            move.currentSpeedTimeMax = move.currentAngleTimeMax = 1.5f;
            move.changeSpeed = 0.5f;
            move.changeAngle = 0.5f;
            move.area = new Rect(0, 0, 4, 3);
            Hazard<EnemyStatic>("blade", go.transform, 0, 0, new Vector2(0.6f, 0.6f), HitType.Cut);
            return move;
        }

        // The bomb the thrower and the L4 boss's launcher throw: it blows up a second later.
        static GameObject Bomb()
        {
            return Shared("bomb", () => Shell("bomb", 1f, 1, "Player"));
        }

        // A gun a boss holds: a side part of kind P for left and right, each with its picture, shoot point and shell point.
        static T BossGun<T, P>(string name, Transform parent, GameObject bullet, float x = 0, float y = 0, float angle = 0) where T : Gun where P : GunDirectionPart
        {
            var go = Child(name, parent, x, y, typeof(AudioSource));
            if (typeof(T) != typeof(Gun)) foreach (var fx in new[] { "fxStart", "fxStop", "fxEnd" }) Obj(fx, go.transform);
            foreach (var side in new[] { Gun.SIDE_LEFT, Gun.SIDE_RIGH })
            {
                var part = Obj(side, go.transform, typeof(P)).transform;
                Obj(GunDirectionPart.GUN_SPRITE, part, typeof(SpriteRenderer), typeof(GunSprite));
                float a = side == Gun.SIDE_LEFT ? 180f - angle : angle;
                Child(GunDirectionPart.GUN_FIRE_POINT, part, Mathf.Cos(a * Mathf.Deg2Rad) * 0.5f, Mathf.Sin(a * Mathf.Deg2Rad) * 0.5f).transform.localRotation = Quaternion.Euler(0, 0, a);
                Obj(GunDirectionPart.GUN_SHELL_OUT, part);
            }
            var gun = go.AddComponent<T>();
            gun.bullet = bullet;
            return gun;
        }

        // Boss of level 4 between two walls: shoots, charges behind its shield into a wall, is dizzy, tires at half energy.
        public static BossL4 L4Boss(Vector2 position)
        {
            Block("arena_left", new Vector2(position.x - 9, 3), new Vector2(1, 6));
            Block("arena_right", new Vector2(position.x + 7, 3), new Vector2(1, 6));
            var boss = Walker<BossL4>("boss_l4", position, 20);
            boss.GetComponent<BoxCollider2D>().size = new Vector2(1.4f, 2f);
            boss.transform.Find("footLeft").localPosition = new Vector3(-0.5f, -1f);
            boss.transform.Find("footRight").localPosition = new Vector3(0.5f, -1f);
            boss.obstacleZone = new EnemyTargets.ObstacleZone(new Vector2(0.6f, 1.5f), new Vector2(-1.2f, 0));
            boss.range = 12f;
            boss.eyesExcludeGround = false;
            boss.meleeZone = new BossL4.MeleeZone { position = new Vector2(1f, 0), size = new Vector2(1f, 1.5f) };
            boss.timeIdleStayMin = 0.5f;
            boss.timeIdlStay = 1.5f;
            Saws(boss.transform);
            var guns = Obj("guns", boss.transform, typeof(Bossl4GunsManager)).transform;
            foreach (var name in new[] { "Attack_Normal", "gun dizzy" })
                BossGun<Gun, GunDirectionPart>(name, guns, EnemyBullet(), 0, name == "gun dizzy" ? 0.8f : 0).gameObject.SetActive(name == "gun dizzy");
            BossGun<Gun, GunGrenadeDirectionPart>("Attack_Power", guns, Bomb()).gameObject.SetActive(false);
            var shield = Obj("shield", boss.transform, typeof(Bossl4Shield)).transform;
            foreach (var x in new[] { -0.9f, 0.9f })
            {
                var unit = Child(x < 0 ? "left" : "right", shield, x, 0, typeof(BoxCollider2D));
                unit.layer = LayerEnemy;
                unit.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 1.8f);
                unit.AddComponent<Bossl4ShieldUnit>().indestructible = true;
            }
            foreach (var fx in new[] { "FX_stopRun", "FX_wallHit_L", "FX_wallHit_R" }) Obj(fx, boss.transform).SetActive(false);
            return boss;
        }

        static GameObject Mark(string name, float x, float y = 1f, bool active = true)
        {
            var go = Child(name, null, x, y);
            go.SetActive(active);
            return go;
        }

        // A part of a boss that hurts on touch and breaks under hits (drill, engine, holder, side laser).
        static EnemySimpleBox Part(string name, Transform parent, float x, float y, Vector2 size, int energy)
        {
            var part = Hazard<EnemySimpleBox>(name, parent, x, y, size, HitType.Cut);
            part.gameObject.layer = LayerEnemy;
            part.energy = energy;
            part.diePrefabNormal = Remains("parts");
            return part;
        }

        // The player entering its area turns the target on (a boss's start).
        static FxTriggerGuy Trigger(string name, float x, float halfWidth, GameObject target)
        {
            var trigger = Child(name, null, x, 1f, typeof(FxTriggerGuy)).GetComponent<FxTriggerGuy>();
            trigger.areaStart = new Vector2(-halfWidth, -1f);
            trigger.areaEnd = new Vector2(halfWidth, 3f);
            trigger.actives = TurnOn(target);
            return trigger;
        }

        static FxTriggerBase.ActionObject[] TurnOn(GameObject target)
        {
            return new[] { new FxTriggerBase.ActionObject { component = FxTriggerBase.ComponentType.GameObject, action = FxTriggerBase.ActionType.turnOn, target = target } };
        }

        // The drill tank of level 2 waits in the right wall at x; the player passing x-19 shuts the gate behind him and
        // starts it: it drives out, goes back and forth, charges and drills the wall when a drill breaks, goes mad when
        // both are broken and shows its back engine; the broken engine sends it to blow up in the middle.
        public static BossL2 L2Boss(float x)
        {
            var gate = Block("gate", new Vector2(x - 25, 3), new Vector2(1, 6)).gameObject;
            gate.SetActive(false);
            Trigger("boss_l2_trigger", x - 21, 2f, gate);
            var boss = Child("boss_l2", null, x, 1.5f, typeof(BossL2)).GetComponent<BossL2>();
            var track = Obj("track", boss.transform, typeof(Animator), typeof(BossL2Track));
            Obj("charge_fx", track.transform).SetActive(false);
            var main = Obj("main", boss.transform, typeof(SpriteRenderer), typeof(Animator), typeof(BossL2Main));
            var anim = main.GetComponent<Animator>();
            anim.SetStateTable("stop_norotate", ("rotLeft", true, "rotate_left"), ("rotRight", true, "rotate_right"));
            anim.AddTimedTransition("rotate_left", 0.3f, "stop_norotate");
            anim.AddTimedTransition("rotate_right", 0.3f, "stop_norotate");
            var drill = Child("drill_main", main.transform, -2f, -0.5f, typeof(BossL2MainDrill)).transform;
            Part("drill_top", drill, 0, 0.4f, new Vector2(1, 0.6f), 3);
            Part("drill_bottom", drill, 0, -0.4f, new Vector2(1, 0.6f), 3);
            foreach (var fx in new[] { "drop_column", "back_engine", "exhaust_fire" }) Obj(fx, main.transform).SetActive(false);
            Obj("back_cover", main.transform, typeof(SpriteRenderer));
            Part("engine", main.transform.Find("back_engine"), 2f, 0, new Vector2(1, 1), 3);
            var rocks = Mark("drop_rocks", x - 3, 0, false);
            Box<BoxCrush>("rock", new Vector2(x - 3, 8)).transform.SetParent(rocks.transform, true);
            boss.normalAttack = new BossL2.NormalAttack { waitForActiveUnit = gate, firstPoint = Mark("l2_first", x - 6),
                firstSpeed = 4f, secondPoint = Mark("l2_second", x - 18), speed = 4f, timeFirstWait = 0.5f, dropColumnShowTime = 1f,
                timeWaitWhenGo = 1f, timeWaitWhenGoOffset = 0.2f };
            boss.wallAttack = new BossL2.WallAttack { hitPoint = Mark("l2_wall", x + 1), dropRockActive = rocks,
                outDropRockActive = Mark("out_rocks", x - 2, 3, false), speed = 6f, timeStayInWall = 1f, timeOutDropRockActive = 0.5f, timeWhenHideDestroyDrill = 0.5f };
            boss.chargeAttack = new BossL2.ChargeAttack { speed = 12f, speedMultiplied = 0.97f };
            boss.madnessAttack = new BossL2.MadnessAttack { pointLeft = Mark("l2_left", x - 20), pointRight = Mark("l2_right", x - 4),
                pointShakeLeft = Mark("shake_left", x - 22, 3, false), pointShakeRight = Mark("shake_right", x - 2, 3, false), timeOnMadnesWait = 0.5f,
                timeWaitHitSide = 1f, timeShowPointShake = 0.5f, timeShowExhaustFire = 0.5f, speed = 8f, speedRight = 6f };
            boss.destroyUnit = new BossL2.DestroyUnit { unit = Remains("wreck"), pointDestroyPlace = Mark("l2_middle", x - 10),
                speed = 3f, timeWitForExplo = 1f, timeShow = 3f };
            return boss;
        }

        // A beam (GunEnemyLaser) that burns the player down to the ground while it shoots.
        static GunEnemyLaser Laser(string name, Transform parent, float x, float y, float angle = -90f)
        {
            var laser = BossGun<GunEnemyLaser, GunLaserDirectionPart>(name, parent, null, x, y, angle);
            laser.layers = new[] { "Ground", "Player" };
            laser.distanceRay = 12f;
            laser.repeatTime = 0.1f;
            return laser;
        }

        static Animator Table(GameObject go, string first, params (string parameter, object value, string state)[] rules)
        {
            var anim = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            anim.SetStateTable(first, rules);
            return anim;
        }

        // A part its "open" parameter shows and hides.
        static GameObject Open(string name, Transform parent, string off, string on)
        {
            var go = Obj(name, parent);
            Table(go, off, ("open", true, on), ("open", false, off));
            return go;
        }

        // The machine of level 7 hangs over the arena centred on x; breaking the generator (a TriggerTargets' target)
        // turns its activator on: it closes its lower part, rises on its engine and sways with two turrets out; with them
        // broken it wanders and attacks (triple cannon, energy balls, laser; with a holder broken, laser shock or side
        // lasers that lift the floor). A broken exhaust brings it down where its holders can be broken: then it blows up.
        public static BossL7Machine L7Boss(float x)
        {
            var activator = Mark("boss_l7_activator", x, 1, false);
            var generator = Part("generator", null, x - 9, 0.5f, new Vector2(1, 1), 2);
            var trigger = Child("boss_l7_trigger", null, x - 9, 1, typeof(TriggerTargets)).GetComponent<TriggerTargets>();
            trigger.targets = new[] { generator.gameObject };
            trigger.actives = TurnOn(activator);
            var root = Child("boss_l7", null, x, 0).transform;
            var go = Child("machine", root, 0, 3f, typeof(Rigidbody2D), typeof(SpriteRenderer));
            go.GetComponent<Rigidbody2D>().isKinematic = true;
            var down = Obj("down", go.transform);
            Table(down, "downpart_start", ("bossActive", true, "downpart_closed"), ("open", true, "downpart_open"), ("open", false, "downpart_closed"));

            var engine = Obj("engine", down.transform, typeof(BossL7Engine)).transform;
            var exhaust = Part("exhaust", engine, 0, -1f, new Vector2(1, 0.6f), 3);
            Table(exhaust.gameObject, "engine_on", ("hide", true, "engine_off"), ("hide", false, "engine_on"));
            Laser("laser", Obj("units", engine).transform, 0, -1.4f);
            var holders = Obj("holders", down.transform, typeof(BossL7Holders)).transform;
            Part("holderL", holders, -1.5f, -0.5f, new Vector2(0.6f, 0.6f), 3);
            Part("holderR", holders, 1.5f, -0.5f, new Vector2(0.6f, 0.6f), 3);

            var guns = Obj("guns", down.transform, typeof(BossL7GunsManager)).transform;
            var turrets = Obj("turrets", guns, typeof(BossL7Turrents)).GetComponent<BossL7Turrents>();
            foreach (var side in new[] { "L", "R" })
            {
                var holder = Child(side == "L" ? "turrLeft" : "turrRight", turrets.transform, side == "L" ? -2f : 2f, -0.8f);
                holder.SetActive(false);
                Turret<EnemyShootRotate>("turret" + side, Vector2.zero, holder.transform).shootAngle = 60f;
            }
            turrets.fallOutGun = Remains("turret_wreck");
            var set = Obj("guns", guns);
            Table(set, "guns_off", ("show", true, "guns_on"), ("show", false, "guns_off"));
            foreach (var (name, kind) in new[] { ("1_laser", typeof(BossL7Laser)), ("1_energyballs", typeof(BossL7EnergyBalls)),
                ("1_triple", typeof(BossL7Triplecannon)) })
            {
                var unit = Obj("unit", Obj(name, set.transform, kind).transform);
                unit.SetActive(false);
                if (name == "1_laser") { Laser("laserL", unit.transform, -1f, -1f); Laser("laserR", unit.transform, 1f, -1f); }
                if (name == "1_energyballs") { Turret<EnemyShoot>("energyL", new Vector2(-1f, -1f), unit.transform); Turret<EnemyShoot>("energyR", new Vector2(1f, -1f), unit.transform); }
                if (name == "1_triple")
                    foreach (var side in new[] { "uLeft", "uRight" })
                    {
                        var part = Child(side, unit.transform, side == "uLeft" ? -1f : 1f, -1f).transform;
                        for (int i = 0; i < 3; i++) Turret<EnemyShoot>("cannon" + i, new Vector2(0, -0.3f * i), part);
                    }
            }

            var lift = Open("side_lasers", guns, "sLasers_off", "sLasers_on").AddComponent<BossL7LiftUp>();
            foreach (var side in new[] { "slaserL", "slaserR" })
                Laser("laser", Part(side, lift.transform, side == "slaserL" ? -3f : 3f, -1f, new Vector2(0.6f, 0.6f), 2).transform, 0, -0.4f);
            lift.magnet = Mark("magnet", x, 6, false);
            lift.flor = Open("lift_floor", null, "lift_down", "lift_up");
            lift.gameObject.SetActive(false);

            var shock = Obj("liser shock", guns, typeof(BossL7LaserShock)).GetComponent<BossL7LaserShock>();
            shock.laserTop = Open("top", shock.transform, "toplasers_off", "toplasers_on");
            foreach (var side in new[] { "L", "R" }) Laser("laser", Obj("1", Obj(side, shock.laserTop.transform).transform).transform, side == "L" ? -1f : 1f, -1f);
            shock.laserTop.SetActive(false);
            shock.laserBottom = Obj("bottom", shock.transform, typeof(BossL7Laser));
            var bottomUnit = Obj("unit", shock.laserBottom.transform);
            Laser("laserL", bottomUnit.transform, -0.5f, -1.2f);
            Laser("laserR", bottomUnit.transform, 0.5f, -1.2f);
            bottomUnit.SetActive(false);
            shock.laserThird = Laser("third", shock.transform, 0, -1.2f);
            shock.laserThird.gameObject.SetActive(false);

            var machine = go.AddComponent<BossL7Machine>();
            machine.bossActivator = activator;
            machine.destroyPrefab = Remains("boss_l7_wreck");
            machine.freeMoveZone = new BossL7Machine.FreeMoveZone { position = new Vector2(0, 5), size = new Vector2(16, 6), speed = 3f,
                dxSteepSlowDis = 2f, dxSpeedUp = 0.98f, yPositionActivateRaise = -1f, yPositionUpStopRaise = 1f };
            machine.raiseMove = new BossL7Machine.RaiseMove { gravityScale = 0.98f, gravitySpeddMax = 3f, riseUpSpeed = 4f, timeToStayTop = 0.5f };
            machine.randomSmoothMove = new BossL7Machine.RandomSmoothMove { speedMin = 1f, speedMax = 2f, agnleMin = 10f, angleMax = 40f,
                currentSpeedTimeMin = 0.5f, currentSpeedTimeMax = 1.5f, currentAngleTimeMin = 0.5f, currentAngleTimeMax = 1.5f, changeSpeed = 0.5f, changeAngle = 0.5f,
                timeMoveMin = 1f, timeMoveMax = 2f, area = new Rect(0, 5, 12, 4) };
            machine.exhaust = new BossL7Machine.Exhaust { oyPosition = -3f, speedMove = 3f, waitBottomTime = 3f, waitActiveTime = 1f };
            machine.attack = new BossL7Machine.AttackParams {
                laser = new BossL7Machine.AttackLaser { positionLineA = new Vector2(-5, 1), positionLineB = new Vector2(5, 1), speed = 3f,
                    speedAttack = 2f, waitTime = 0.5f, timeAttackMin = 1f, timeAttackMax = 2f, angleMin = 10f, angleMax = 30f, angleSpeedMin = 90f, angleSpeed = 180f,
                    angleWaitUpMin = 10f, angleWaitUp = 20f },
                energyBalls = new BossL7Machine.AttackEnergyBall { positionA = new Vector2(-5, 0), positionB = new Vector2(5, 0), speed = 3f,
                    speedToA = 3f, timeWaitEnd = 0.5f },
                tripleCannon = new BossL7Machine.AttackTripcannon { timeFrom = 0.5f, timeTo = 2f },
                liftUp = new BossL7Machine.AttackLiftUp { oYPosition = 0f, xFrom = -3f, xTo = 3f, speed = 3f, time = 2f },
                laserShock = new BossL7Machine.AttackLaserShock { zone = new Rect(0, 1, 4, 2), timeTo = 1f, speed = 3f } };
            return machine;
        }
    }
}
