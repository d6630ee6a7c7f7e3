// The guns and bullets beyond the hand guns: the player's big guns (a minigun flinging shells, a turret whose shells go
// through units), the L4 boss kind of grenade launcher, a rocket turret, a puddle that splashes, the screen wrap of
// bullets, and the scene "level_guns" (`dotnet run --project example -- level_guns`) that shows them.
using Calretro.Game.Bullets;
using Calretro.Game.Bullets.Helper;
using Calretro.Game.Fx;
using Calretro.Game.Ground;
using Calretro.Game.Guns;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        const int LayerScreenOffset = 20;

        // The player picks the big minigun at 3 or the laser at -3; a puddle at 8, a walker at 16, a rocket turret on
        // the ground at 30, its rockets at a standing player's height; bullets leaving at 39 come back at -9.
        static void LevelGuns()
        {
            Arena();
            FloorGun(GunsList.GB_mini, new Vector2(3, 0.15f));
            FloorGun(GunsList.SH_laser, new Vector2(-3, 0.15f));
            Puddle(8);
            Kamikaze(new Vector2(16, 0.6f));
            RocketTurret(new Vector2(30, 0.4f));
            ScreenWrap(-9, 39);
            LevelCamera();
        }

        // The guns of "big_guns" (SuperGunManager), held with both hands.
        static void BigGuns(Transform big, GameObject bullet)
        {
            var mini = HandGun(GunsList.GB_mini, big, bullet);
            mini.repeatTime = 0.08f;
            mini.bulletShell = Shell();
            var turret = HandGun(GunsList.GB_turret, big, Prefab("bullet_pierce", 0, typeof(ManyDeathBullet)));
            turret.repeatTime = 0.6f;
            Obj(NormalBullet.BULLET_SPRITE, turret.bullet.transform, typeof(SpriteRenderer));
            var pierce = turret.bullet.GetComponent<ManyDeathBullet>();
            pierce.speed = pierce.speedMin = 12f;
            pierce.liveTime = pierce.liveTimeMin = 1.5f;
            pierce.power = 3;
            pierce.layers = new[] { "Ground", "Units", "Enemy" };
        }

        // An empty case, flung up from the gun's "point_out" at each shot.
        static GameObject Shell()
        {
            var go = Prefab("shell", LayerIgnorePlayer, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(BulletShell));
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.05f);
            return go;
        }

        // A grenade launcher as the L4 boss's guns manager holds it: lobs its bomb onto the target it is given.
        public static Gun Launcher(Transform guns)
        {
            var bomb = GrenadeShell();
            bomb.name = "launcher_bomb";
            bomb.GetComponent<FxExplosion>().layers = new[] { "Player" };
            var gun = BossGun<Gun, GunGrenadeDirectionPart>("Attack_Power_launcher", guns, bomb, 0, 1.5f, 45f);
            gun.gameObject.SetActive(false);
            return gun;
        }

        // A turret firing rockets: harmless for their first second, they turn to the nearest player after two and
        // blow up on what they meet.
        public static EnemyShoot RocketTurret(Vector2 position)
        {
            var turret = Turret<EnemyShoot>("rocket_turret", position);
            turret.shootRepeat = 3f;
            turret.bullet = Rocket();
            return turret;
        }

        public static GameObject Rocket()
        {
            return Shared("rocket", () =>
            {
                var go = Prefab("rocket", 0, typeof(RocketBullet));
                Obj(NormalBullet.BULLET_SPRITE, go.transform, typeof(SpriteRenderer));
                var rocket = go.GetComponent<RocketBullet>();
                rocket.speed = rocket.speedMin = 5f;
                rocket.liveTime = rocket.liveTimeMin = 8f;
                rocket.hitRay = 0.2f;
                rocket.layers = new[] { "Ground", "Player" };
                rocket.explosionGround = rocket.explosionUnit = rocket.explosionElse = Blast("rocket_blast", 1.5f, "Player", "Units", "Enemy");
                return go;
            });
        }

        // Water on the ground: a splash where a unit comes in.
        public static FxCollisionsEffect Puddle(float x)
        {
            var fx = Obj("puddle", null, typeof(FxCollisionsEffect)).GetComponent<FxCollisionsEffect>();
            fx.transform.position = new Vector2(x, 0.25f);
            fx.triggArea = new FxCollisionsEffect.TriggerArea { size = new Vector2(2, 0.5f) };
            fx.layers = new[] { "Player", "Enemy" };
            fx.showPref = new[] { Shared("splash", () => Prefab("splash", 0, typeof(SpriteRenderer))) };
            fx.showPrefTime = 0.5f;
            return fx;
        }

        // Two edges (triggers on the ScreenOffsetBullet layer): a bullet that reaches one goes on from the other.
        public static ScreenOffset ScreenWrap(float left, float right)
        {
            var wrap = Obj("screen_offset", null, typeof(ScreenOffset));
            foreach (var x in new[] { left, right })
            {
                var edge = Child(x == left ? "left" : "right", wrap.transform, x, 6, typeof(BoxCollider2D));
                edge.layer = LayerScreenOffset;
                edge.GetComponent<BoxCollider2D>().size = new Vector2(1, 12);
                edge.GetComponent<BoxCollider2D>().isTrigger = true;
            }
            return wrap.GetComponent<ScreenOffset>();
        }
    }
}
