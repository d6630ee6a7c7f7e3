// The level's content: ground and a ledge, the player as its prefab holds it, a walking enemy, floor guns, a coin,
// a weapon crate, equipment pickups, the HUD and the camera. Prefabs lie under an inactive "prefabs" object, so
// a copy made from one (Instantiate, PoolManager.Pull) starts active, as a copy of a prefab asset does.
using System;
using System.Linq;
using Calretro.Game;
using Calretro.Game.Anim;
using Calretro.Game.Bullets;
using Calretro.Game.Camera;
using Calretro.Game.Fx;
using Calretro.Game.Gui;
using Calretro.Game.Guns;
using Calretro.Game.Units.Boxs;
using Calretro.Game.Units.CollectGift;
using Calretro.Game.Units.Enemys;
using Calretro.Game.Units.Player;
using Calretro.Game.Units.Player.Climb;
using Calretro.Game.Units.Player.Grenades;
using Calretro.Game.Units.Player.Guns;
using Calretro.Game.Units.Player.Helmet;
using Calretro.Game.Units.Player.Resurrect;
using Calretro.Game.Units.Player.Shoes;
using Calretro.Game.ZoneLimit;
using UnityEngine;
using UnityEngine.UI;
using GunData = Calretro.Game.SaveDatas.Shop.Xml.Gun;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Physics layer indices used by both files' builders. LayerPlayer goes on each player,
        /// LayerEnemy on the walker, LayerItems on boxes and co-op pickups, and LayerIgnorePlayer
        /// on floor guns, shells and thrown objects. Once Stage has run, the player passes through
        /// everything on the last three.
        /// </summary>
        const int LayerGround = 8, LayerPlayer = 10, LayerItems = 11, LayerEnemy = 13, LayerIgnorePlayer = 17;
        /// <summary>
        /// The six guns a hand can hold. Stage builds one pooled floor gun of each, and Player
        /// builds each of them into both hand managers, so a type added here appears in both
        /// places. Every entry also needs a row in gunIds, or GunTag and GunName throw.
        /// </summary>
        static readonly GunsList[] handGuns = { GunsList.uzi, GunsList.heavy, GunsList.shoot, GunsList.mini, GunsList.plasma, GunsList.SH_laser };
        /// <summary>
        /// Parent of every prefab. It stays null until Stage runs, so Prefab and everything that
        /// calls it (Player, Bullet, Shell, Walker) must come after Stage in each scene builder.
        /// </summary>
        static Transform prefabs;

        // What every stage holds: the layers the player doesn't collide with, the pool with the thrown guns, and the
        // inactive "prefabs" object.
        static void Stage()
        {
            // IgnoreLayerCollision changes Unity's global 2D collision matrix, not only this
            // scene. These three calls keep players from colliding with each other, with enemies
            // and with the ignore-player layer. Ground is left out, so floor guns and shells still
            // land on it.
            Physics2D.IgnoreLayerCollision(LayerPlayer, LayerPlayer);
            Physics2D.IgnoreLayerCollision(LayerPlayer, LayerEnemy);
            Physics2D.IgnoreLayerCollision(LayerPlayer, LayerIgnorePlayer);
            var pool = Obj("PoolManager", null, typeof(PoolManager)).GetComponent<PoolManager>();
            prefabs = Obj("prefabs", null).transform;
            // The object is deactivated before anything is placed under it, so no child built
            // later by Prefab is active while it sits here.
            prefabs.gameObject.SetActive(false);
            // One floor gun per handGuns entry, in the same order. Each is built at the origin at
            // root and then moved under prefabs; SetParent with false keeps its local values as
            // they were set instead of recomputing them from the world position.
            pool.prefabs = handGuns.Select(t => FloorGun(t, Vector2.zero).gameObject).ToArray();
            foreach (var thrown in pool.prefabs) thrown.transform.SetParent(prefabs, false);
        }

        // x: -12 wall, -9 jetpack, -7 grenades, -5 boots, -3 helmet, -1.5 shotgun, 0 start, 2 uzi, 4 coin, 6 crate,
        // 14 walker, 24..28 ledge (3 high) with a heavy gun on top, 31.5 the checkpoint door (Flow.cs), 34 wall.
        static void LevelContent(Transform hud)
        {
            // Stage must come first: the jetpack prefabs and the player's bullet, helmet and shell
            // prefabs all go under the prefabs object it creates.
            Stage();

            // The ground is 48 wide, centred at x 11, so it spans -13..35 with its top at y 0. The
            // 1-wide walls at -12.5 and 34.5 put their inner faces at -12 and 34. The 4-by-3 ledge
            // centred at (26, 1.5) covers x 24..28, with its top at y 3.
            Block("ground", new Vector2(11, -0.5f), new Vector2(48, 1));
            Block("wall_left", new Vector2(-12.5f, 5), new Vector2(1, 10));
            Block("wall_right", new Vector2(34.5f, 5), new Vector2(1, 10));
            Block("ledge", new Vector2(26, 1.5f), new Vector2(4, 3));
            // Floor gun colliders are 0.3 high. So y 0.15 rests a gun on the ground top (0), and
            // the heavy gun's 3.15 rests it on the ledge top (3).
            FloorGun(GunsList.shoot, new Vector2(-1.5f, 0.15f));
            FloorGun(GunsList.uzi, new Vector2(2, 0.15f));
            FloorGun(GunsList.heavy, new Vector2(27, 3.15f));
            // The body collider is 1 high, so y 0.6 puts its bottom 0.1 above the ground and it
            // drops into place. The walker below starts at the same height.
            Player("Guy", new Vector2(0, 0.6f));
            Walker(new Vector2(14, 0.6f));
            // This coin is placed in the scene itself, not under prefabs, so it is live from the
            // start. Both bounds of its value are 5.
            var coin = Obj("coin", null, typeof(SpriteRenderer), typeof(CoinGift)).GetComponent<CoinGift>();
            coin.transform.position = new Vector2(4, 0.5f);
            coin.value = new CoinGift.CoinValue { from = 5, to = 5 };
            coin.radius = 0.5f;
            Box<BoxWeapon>("crate", "crate_gun", new Vector2(6, 0.5f));
            Pickup<BoxHelmet>("helmet", -3);
            Pickup<ShoeCollect>("boots", -5);
            Pickup<GrenadeBox>("grenades", -7);
            // The jetpack box keeps two prefabs under prefabs. The thrown jetpack sits on the
            // ignore-player layer with its own body and collider; the smoke sits on layer 0.
            var jet = Box<BoxJetPack>("jetpack", "i_jetpack", new Vector2(-9, 0.5f));
            jet.fuelCount = 3;
            jet.throwJet = Prefab("jetpack_throw", LayerIgnorePlayer, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
            jet.smoke = Prefab("smoke", 0, typeof(SpriteRenderer), typeof(FxFollow));
            // Hud runs before the camera, trigger and flow builders, which all take the same hud
            // transform.
            Hud(hud);
            LevelCamera();
            CameraAndTriggers(hud);
            LevelFlow(hud);
        }

        /// <summary>
        /// Builds an object under the inactive prefabs parent and sets its layer; layer 0 is
        /// Unity's Default layer. Callers keep the returned object as a template that others copy.
        /// </summary>
        static GameObject Prefab(string name, int layer, params Type[] components)
        {
            var go = Obj(name, prefabs, components);
            go.layer = layer;
            return go;
        }

        /// <summary>
        /// A BoxCollider2D with no Rigidbody2D, so it stays in place. center is the world position
        /// and size the full width and height, so its edges lie at center ± size/2.
        /// </summary>
        public static Transform Block(string name, Vector2 center, Vector2 size)
        {
            var go = Obj(name, null, typeof(BoxCollider2D));
            go.layer = LayerGround;
            go.transform.position = center;
            go.GetComponent<BoxCollider2D>().size = size;
            return go.transform;
        }

        // A gun lying on the floor; its tag is the one of the gun in hand, by which a thrown gun is pulled.
        public static ThrowedGun FloorGun(GunsList type, Vector2 position)
        {
            // The name comes from the shop data: the enum value is cast to an int id, turned into
            // a gun name, then into a transform name.
            var go = Obj(GunData.GunTransformName(GunData.GunNameById((int)type)), null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(ThrowedGun));
            go.tag = GunTag(type);
            // On the ignore-player layer the gun falls with gravity scale 2 and lands on ground,
            // but the player walks through it.
            go.layer = LayerIgnorePlayer;
            go.transform.position = position;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.3f);
            go.GetComponent<Rigidbody2D>().gravityScale = 2f;
            var gun = go.GetComponent<ThrowedGun>();
            gun.throwedGun = type;
            return gun;
        }

        /// <summary>
        /// Maps each gun type to its name and tag from the shop data. It also covers GB_mini and
        /// GB_turret, which handGuns leaves out.
        /// </summary>
        static readonly (GunsList type, string name, string tag)[] gunIds = {
            (GunsList.uzi, GunData.GUN_NAME_UZI, GunData.TAG_UZI), (GunsList.heavy, GunData.GUN_NAME_HEAVY, GunData.TAG_HEAVY),
            (GunsList.shoot, GunData.GUN_NAME_SHOOT, GunData.TAG_SHOOT), (GunsList.mini, GunData.GUN_NAME_MINIGUN, GunData.TAG_MINIGUN),
            (GunsList.plasma, GunData.GUN_NAME_PLASMA, GunData.TAG_PLASMA), (GunsList.SH_laser, GunData.GUN_NAME_SH_LASER, GunData.TAG_SH_LASER),
            (GunsList.GB_mini, GunData.GUN_NAME_GBMINI, GunData.TAG_GBMINI), (GunsList.GB_turret, GunData.GUN_NAME_GBTURRET, GunData.TAG_GBTURRET) };

        /// <summary>
        /// First throws InvalidOperationException when no row matches, so every type passed here or
        /// to GunName needs a row in gunIds.
        /// </summary>
        static string GunTag(GunsList type) { return gunIds.First(g => g.type == type).tag; }

        static string GunName(GunsList type) { return gunIds.First(g => g.type == type).name; }

        // A gift box (weapon crate, jetpack box) opened when the player walks into its trigger.
        static T Box<T>(string name, string sprite, Vector2 position) where T : BoxGift
        {
            var go = Obj(name, null, typeof(BoxCollider2D));
            go.layer = LayerItems;
            go.transform.position = position;
            go.GetComponent<BoxCollider2D>().isTrigger = true;
            // The sprite child is named after the picture passed in (crate_gun, i_jetpack). The
            // "open" child starts inactive.
            Obj(sprite, go.transform, typeof(SpriteRenderer));
            Obj("open", go.transform, typeof(SpriteRenderer)).SetActive(false);
            // The component is added last. AddComponent on an active object runs its Awake at
            // once, and by then the sprite and "open" children already exist. Fields the caller
            // then sets on the returned component, such as the jetpack's fuelCount, are set after
            // that Awake.
            return go.AddComponent<T>();
        }

        // A pickup (helmet, boots, grenades) taken when the player enters its area.
        public static T Pickup<T>(string name, float x) where T : ICollect
        {
            var go = Obj(name, null, typeof(SpriteRenderer));
            go.transform.position = new Vector2(x, 0.5f);
            var pickup = go.AddComponent<T>();
            // The Rect spans -0.4..0.4 on both axes, an 0.8 square around the origin. It is set
            // after AddComponent, and so after the component's Awake.
            pickup.area = new Rect(-0.4f, -0.4f, 0.8f, 0.8f);
            return pickup;
        }

        /// <summary>
        /// Like Obj, but it also sets the local position under parent, with z 0. For example,
        /// Child("left", knife, -0.5f, 0) puts the point half a unit left of the knife.
        /// </summary>
        static GameObject Child(string name, Transform parent, float x, float y, params Type[] components)
        {
            var go = Obj(name, parent, components);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Adds a "views" child holding two inactive children, "loaded" and "used". The resurrector
        /// and the suicide each get one.
        /// </summary>
        static void Views(Transform parent)
        {
            var views = Obj("views", parent).transform;
            Obj("loaded", views).SetActive(false);
            Obj("used", views).SetActive(false);
        }

        static void Sprite(GameObject go)
        {
            // Every animated sprite built through this helper uses the single "Anim/guy"
            // animation. The object needs a component GetComponent<AnimSprite> can return;
            // otherwise it returns null and this line throws.
            go.GetComponent<AnimSprite>().animationName = "Anim/guy";
        }

        // The player as its prefab holds it: body, clips, Guy and the parts it finds in its children.
        public static Guy Player(string name, Vector2 position, int id = 0)
        {
            // The root carries the body, collider, sprite and GuyAnim, plus the Player tag and
            // player layer. id tells players apart: it is 0 in the single-player level and the
            // character index in multiplayer.
            var go = Obj(name, null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(GuyAnim));
            go.tag = "Player";
            go.layer = LayerPlayer;
            go.transform.position = position;
            go.GetComponent<Rigidbody2D>().gravityScale = 2f;
            go.GetComponent<Rigidbody2D>().freezeRotation = true;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 1f);
            go.GetComponent<GuyAnim>().animationName = "Anim/guy";
            PlayerSounds(go);
            var guy = go.AddComponent<Guy>();
            guy.id = id;
            var t = go.transform;

            var guns = Obj("guns", t, typeof(TwoManager)).transform;
            // One bullet prefab, built once, serves every hand gun in both hand managers and the
            // big guns.
            var bullet = Bullet();
            // Each hand manager gets its own inactive copy of all six hand guns; only SH_laser is
            // built as a laser gun.
            foreach (var hand in new[] { "guns 1", "guns 2" })
            {
                var manager = Obj(hand, guns, typeof(AnimMoveSprite), typeof(GunsManager));
                Sprite(manager);
                foreach (var type in handGuns) HandGun(type, manager.transform, bullet, type == GunsList.SH_laser);
            }
            var big = Obj("big_guns", guns, typeof(AnimMoveSprite), typeof(SuperGunManager));
            Sprite(big);
            BigGuns(big.transform, bullet);
            // a gun is thrown up and back, the big guns as the hand guns
            foreach (var manager in guns.GetComponentsInChildren<GunsManager>()) manager.gunThrowDirectionAndSpeed = new Vector2(1, 1);

            var helmets = Obj("helmets", t, typeof(HelmetsManager)).GetComponent<HelmetsManager>();
            // A single thrown-helmet prefab holds one inactive child per helmet kind, each named
            // like the worn helmet item.
            var thrown = Prefab("helmet_throw", LayerIgnorePlayer, typeof(Rigidbody2D), typeof(BoxCollider2D));
            // Each worn helmet starts inactive and has a left and a right side, each with its own
            // animated sprite.
            foreach (var helmet in new[] { "helmet_army", "helmet_pot" })
            {
                var item = Obj(helmet, helmets.transform);
                item.SetActive(false);
                foreach (var side in new[] { "left", "right" })
                    Sprite(Obj("sprite", Obj(side, item.transform).transform, typeof(SpriteRenderer), typeof(AnimSprite)));
                Obj(helmet, thrown.transform, typeof(SpriteRenderer)).SetActive(false);
            }
            helmets.helmetThrow = thrown;
            // (1, 2) throws a helmet twice as steeply as the (1, 1) of the guns.
            helmets.directionThrow = new Vector2(1, 2);
            // The hit area spans x -0.3..0.3 and y 0.4..0.8. That runs from just below the body
            // collider's top (0.5) to 0.3 above it, and it reaches units and enemies.
            helmets.hits = new HelmetsManager.Hits { area = new Rect(-0.3f, 0.4f, 0.6f, 0.4f), power = 1, layers = new[] { "Units", "Enemy" } };

            // The jetpack sits 0.3 left of the body centre, with its smoke point 0.4 below it. Its
            // i_jetpack sprite shares its name with the jetpack box's sprite.
            var jet = Child("jetpack", t, -0.3f, 0, typeof(AudioSource), typeof(AnimMoveSprite), typeof(JetPack));
            Sprite(jet);
            Child("point_smoke", jet.transform, 0, -0.4f);
            Obj("i_jetpack", jet.transform, typeof(SpriteRenderer));

            Views(Obj("resurrector", t, typeof(Resurrector)).transform);
            var suicide = Obj("suicide", t, typeof(NiceSuicide));
            Views(suicide.transform);
            suicide.GetComponent<NiceSuicide>().unitToShow = Blast("explosion_suicide", 2f, "Units", "Enemy");

            var grenade = Obj("grenade", t, typeof(Grenade));
            // The throw points lie 0.4 to each side and 0.3 up. The shell comes from GrenadeShell,
            // so every player built gets a separate shell prefab.
            Child("left", grenade.transform, -0.4f, 0.3f);
            Child("right", grenade.transform, 0.4f, 0.3f);
            grenade.GetComponent<Grenade>().bullet = GrenadeShell();

            var knife = Obj("knife", t, typeof(AudioSource), typeof(Knife)).GetComponent<Knife>();
            Child("left", knife.transform, -0.5f, 0);
            Child("right", knife.transform, 0.5f, 0);
            knife.animHit = new Knife.AnimationHit { start = 2, end = 3 };
            // The list includes Player, so the knife also reaches other players.
            knife.layersHit = new[] { "Units", "Enemy", "Player" };

            // The shoe sits at y -0.5, the bottom of the 1-high body collider, and its 0.6 width
            // matches the body's.
            var shoe = Child("shoe", t, 0, -0.5f, typeof(Shoe)).GetComponent<Shoe>();
            Obj("fx", shoe.transform).SetActive(false);
            shoe.hitPower = 5;
            shoe.hitCount = 5;
            shoe.size = new Vector2(0.6f, 0.2f);
            shoe.layers = new[] { "Units", "Enemy", "Player" };

            // the hands that hold a ledge (circles on the left and the right) and the room checked above them
            var climb = Obj("climb", t, typeof(CircleCollider2D), typeof(CircleCollider2D));
            // GetComponents returns the two circles added above, and the loop runs exactly twice
            // to match them. Index 0 is the left hand at x -0.4 and index 1 the right at 0.4, both
            // at y 0.5, the top of the body collider.
            var hands = climb.GetComponents<CircleCollider2D>();
            for (int i = 0; i < 2; i++)
            {
                hands[i].offset = new Vector2(i == 0 ? -0.4f : 0.4f, 0.5f);
                hands[i].radius = 0.2f;
                hands[i].enabled = false;
                // Each check point sits at its hand's x and at y 1, 0.5 above the hand, and casts
                // 0.3 against the layer named Ground.
                var safe = Child(i == 0 ? "left" : "right", climb.transform, hands[i].offset.x, 1f, typeof(SafeClimbJump)).GetComponent<SafeClimbJump>();
                safe.colliLayers = new[] { "Ground" };
                safe.colliRay = 0.3f;
            }
            return guy;
        }

        static GameObject Bullet()
        {
            // The bullet prefab sits on layer 0. Flying straight at speed 14 for its 1-second
            // life, it would cover about 14 units.
            var go = Prefab("bullet", 0, typeof(NormalBullet));
            Obj(NormalBullet.BULLET_SPRITE, go.transform, typeof(SpriteRenderer));
            var bullet = go.GetComponent<NormalBullet>();
            bullet.speed = bullet.speedMin = 14f;
            bullet.liveTime = bullet.liveTimeMin = 1f;
            bullet.layers = new[] { "Ground", "Units", "Enemy" };
            return go;
        }

        // A grenade: thrown by its body, it blows up a second later.
        static GameObject GrenadeShell()
        {
            return Shell("grenade_shell", 2f, 5, "Units", "Enemy");
        }

        // A thrown shell (the player's grenade, the foes' bomb) that blows up a second later on what it hits.
        static GameObject Shell(string name, float gravity, int power, params string[] layers)
        {
            // The shell sits on the ignore-player layer, so it passes through the player but its
            // 0.15 circle lands on ground. Its explosion reaches 1.5 units and only the layers
            // given here; VersusLevel later widens that list to players.
            var go = Prefab(name, LayerIgnorePlayer, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(BulletBase), typeof(FxExplosion));
            go.GetComponent<CircleCollider2D>().radius = 0.15f;
            go.GetComponent<Rigidbody2D>().gravityScale = gravity;
            var blast = go.GetComponent<FxExplosion>();
            blast.power = power;
            blast.radius = 1.5f;
            blast.updateTime = 1f;
            blast.liveTime = 1.1f;
            blast.layers = layers;
            return go;
        }

        // A gun in a hand (off until taken): a direction part for each side, each with its picture and points. A laser
        // gun hits along its beam with the power of its bullet prefab, the beam drawn by its pictures' "laser" sprite.
        static Gun HandGun(GunsList type, Transform manager, GameObject bullet, bool laser = false)
        {
            var go = Obj(GunName(type), manager, typeof(AudioSource), laser ? typeof(GunLaser) : typeof(Gun));
            go.tag = GunTag(type);
            go.SetActive(false);
            var gun = go.GetComponent<Gun>();
            gun.bullet = bullet;
            // Uzi and mini get 0.12, heavy 0.25, SH_laser 0.1, and shoot and plasma 0.5. For
            // example, plasma fails the uzi/mini and heavy tests and laser is false, so it gets
            // 0.5.
            gun.repeatTime = type == GunsList.uzi || type == GunsList.mini ? 0.12f : type == GunsList.heavy ? 0.25f : laser ? 0.1f : 0.5f;
            // Only the laser gun gets the three empty fx children and an 8-unit ray.
            if (laser) foreach (var fx in new[] { "fxStart", "fxStop", "fxEnd" }) Obj(fx, go.transform);
            if (laser) ((GunLaser)gun).distanceRay = 8f;
            foreach (var side in new[] { Gun.SIDE_LEFT, Gun.SIDE_RIGH })
            {
                // x is -1 on the left side and 1 on the right, so each child position below
                // mirrors across the gun.
                float x = side == Gun.SIDE_LEFT ? -1f : 1f;
                var part = Obj(side, go.transform, laser ? typeof(GunLaserDirectionPart) : typeof(GunDirectionPart)).transform;
                var sprite = Obj(GunDirectionPart.GUN_SPRITE, part, typeof(SpriteRenderer), typeof(GunSprite));
                if (laser) sprite.GetComponent<GunSprite>().laser = Obj("laser", sprite.transform, typeof(SpriteRenderer)).transform;
                // The fire point sits 0.6 out on its side. The left one is also turned 180
                // degrees, so it sits at (-0.6, 0) facing left.
                Child(GunDirectionPart.GUN_FIRE_POINT, part, 0.6f * x, 0).transform.localRotation = Quaternion.Euler(0, 0, x < 0 ? 180f : 0f);
                // The shell ejection point sits 0.1 out on its side and 0.1 up.
                Child(GunDirectionPart.GUN_SHELL_OUT, part, 0.1f * x, 0.1f);
            }
            return gun;
        }

        // The kamikaze walker: runs at the player it sees and blows up next to it.
        static EnemyWalkIdiot Walker(Vector2 position)
        {
            var go = Obj("enemy_walk", null, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(AnimSprite), typeof(EnemyWalkIdiot));
            // On the enemy layer the walker does not collide with players, but it still stands on
            // ground.
            go.layer = LayerEnemy;
            go.transform.position = position;
            go.GetComponent<Rigidbody2D>().gravityScale = 2f;
            go.GetComponent<Rigidbody2D>().freezeRotation = true;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 1f);
            go.GetComponent<AnimSprite>().animationName = "Anim/enemy_walk";
            Obj("sprite", go.transform);
            // The foot points sit at x ±0.3, y -0.5, the bottom corners of the 0.8-by-1 collider,
            // and footDistance is 0.1.
            Child("footLeft", go.transform, -0.3f, -0.5f);
            Child("footRight", go.transform, 0.3f, -0.5f);
            var enemy = go.GetComponent<EnemyWalkIdiot>();
            enemy.energy = 3;
            enemy.moveSpeed = 2f;
            enemy.footDistance = 0.1f;
            // The death blast prefab hits only the Player layer, with radius 2, a 0.1 s life and
            // updates every 0.02 s.
            var blast = Prefab("explosion", 0, typeof(FxExplosion)).GetComponent<FxExplosion>();
            blast.radius = 2f;
            blast.updateTime = 0.02f;
            blast.liveTime = 0.1f;
            blast.layers = new[] { "Player" };
            enemy.diePrefabExplo = blast.gameObject;
            return enemy;
        }

        // The HUD's counters (cash, fuel, boots, grenades) and its fade: the level's fade-in (the pause waits for
        // "Fade_end"), the fade a dead player waits for and the finished level's fade to the results and out.
        static void Hud(Transform hud)
        {
            // The cash label "_count" starts empty.
            Label("_count", Obj("UI_Cash", hud, typeof(RectTransform)).transform, "");
            var fuel = Obj("UI_Fuel", hud, typeof(RectTransform), typeof(Animator));
            // Each counter's Animator starts in its hidden state. Each tuple reads as (parameter,
            // value, state): here isFuel true leads to Fuel_visible and false back to Fuel_hidden.
            fuel.GetComponent<Animator>().SetStateTable("Fuel_hidden", ("isFuel", true, "Fuel_visible"), ("isFuel", false, "Fuel_hidden"));
            // This builds ten fuel marks f1..f10. The boots get five marks named 1..5 (empty
            // prefix) and the grenades ten marks f1..f10. All start inactive.
            Points(Obj("_fuel", fuel.transform, typeof(RectTransform)).transform, "f", 10);
            var boots = Obj("UI_Boots", hud, typeof(RectTransform), typeof(Animator));
            boots.GetComponent<Animator>().SetStateTable("Boots_hidden", ("show", true, "Boots_visible"), ("show", false, "Boots_hidden"));
            Points(Obj("_jumps", boots.transform, typeof(RectTransform)).transform, "", 5);
            var grenades = Obj("UI_Grenade", hud, typeof(RectTransform), typeof(Animator));
            grenades.GetComponent<Animator>().SetStateTable("Grenade_hidden", ("show", true, "Grenade_visible"), ("show", false, "Grenade_hidden"));
            Points(Obj("_granade", grenades.transform, typeof(RectTransform)).transform, "f", 10);
            var fade = Obj("FADE_start", hud, typeof(RectTransform), typeof(Animator)).GetComponent<Animator>();
            fade.SetStateTable("Fade_start", ("Guy_Die", true, "Fade_die"), ("Guy_Completed", true, "Fade_complete"), ("Guy_Completed", false, "Fade_complete_out"));
            // The timed transitions move on after 1 s from Fade_start, 0.5 s from Fade_die and 0.5
            // s from Fade_complete.
            fade.AddTimedTransition("Fade_start", 1f, "Fade_end");
            fade.AddTimedTransition("Fade_die", 0.5f, "Fade_wait");
            fade.AddTimedTransition("Fade_complete", 0.5f, "Fade_complete_wait");
            // GUIManager is added only after every HUD child exists, since an active object runs
            // the new component's Awake at once.
            hud.gameObject.AddComponent<GUIManager>();
        }

        static void Points(Transform parent, string prefix, int count)
        {
            // Counts from 1 to count inclusive. For example, ("f", 10) makes f1 to f10, and a
            // count of 0 makes nothing.
            for (int i = 1; i <= count; i++) Obj(prefix + i, parent, typeof(RectTransform), typeof(Image)).SetActive(false);
        }

        // The camera follows the player along the level's line limit, up to its right end.
        static void LevelCamera(float right = 30)
        {
            // The limit line runs from (-8, 2) to (right, 2). The default 30 ends before the door
            // at 31.5 and the wall face at 34.
            var zones = Obj("zones", null, typeof(ZoneLimitation));
            var line = Obj("limit", zones.transform, typeof(LimitUnit));
            Child("1", line.transform, -8, 2);
            Child("2", line.transform, right, 2);
            // The MainCamera tag makes Camera.main return this camera. z -10 keeps it in front of
            // the sprites at z 0, since Unity's camera looks along +z.
            var cam = Obj("Main Camera", null, typeof(UnityEngine.Camera));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 2, -10);
            cam.AddComponent<CameraLookPlayer>().zone = zones.GetComponent<ZoneLimitation>();
        }
    }
}
