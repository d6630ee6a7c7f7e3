// The level's camera rig, zones and triggers: the camera's shake child and the parallax backgrounds, key hints
// that show the bound keys, a marker and a shadow that follow the player, the HUD's help button and the touch pad;
// right of the level a room (reached by the checkpoint door) with its box camera limit, a camera stop zone, a
// scripted pan, a quake, triggers, followers and animated decor.
using System.Linq;
using Calretro.Game.Camera;
using Calretro.Game.Fx;
using Calretro.Game.GUI;
using Calretro.Game.Inputs;
using Calretro.Game.Inputs.VControl;
using Calretro.Game.Music;
using Calretro.Game.Triggs;
using Calretro.Game.Units.Enemys;
using Calretro.Game.ZoneLimit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Layer 26 is split off from physics: CameraAndTriggers turns off its 2D collisions with
        /// every other layer, so objects on it meet only each other.
        /// </summary>
        const int LayerCamZone = 26;

        // room x: 39.5 wall, 43 arrival, 45 plate, 47..51 camera stop, 53 lever, 58 camera pan, 60/61 barrels (at a
        // shot's height, shot before walking on), 63 quake plate, 66 sticky floor, 69 door to the menu, 72 door on
        // (Flow.cs), 72.5 wall; camera limit box 42..70 x 1..7.
        static void CameraAndTriggers(Transform hud)
        {
            // Layers run 0 to 31; this layer itself is skipped, so its collisions with its own
            // layer are left as they are.
            for (int i = 0; i < 32; i++) if (i != LayerCamZone) Physics2D.IgnoreLayerCollision(LayerCamZone, i);
            // Needs the player object named Guy to exist already, as Arena creates it;
            // GameObject.Find returns null otherwise and reading transform throws.
            var guy = GameObject.Find("Guy").transform;
            // A second Camera with the shake components is placed under the object named Main
            // Camera, at its own position; it is tagged after creation so lookups by the Cam In
            // tag find it.
            var shake = Child("Cam In", GameObject.Find("Main Camera").transform, 0, 0, typeof(UnityEngine.Camera), typeof(Shaking), typeof(ShakingRotate), typeof(ShakingZoom));
            shake.tag = "Cam In";
            // The far layer gets 0.9 on both axes and the near layer 0.5, so the two backgrounds
            // are set to different speeds.
            var far = Child("bg_far", null, 0, 4, typeof(SpriteRenderer), typeof(BgMove)).GetComponent<BgMove>();
            far.oxSpeed = far.oySpeed = 0.9f;
            // The clouds sit under the far background, and their UV rate scrolls only along x.
            Decor<AnimatedUVs>("clouds", far.transform, 0, 2).uvAnimationRate = new Vector2(0.05f, 0);
            var near = Child("bg_near", null, 0, 2, typeof(SpriteRenderer), typeof(BgMove)).GetComponent<BgMove>();
            near.oxSpeed = near.oySpeed = 0.5f;

            // The two jump hints stand side by side at height 2.5: one shows the keyboard binding,
            // the other the pad binding.
            Hint("hint_jump", -1, 2.5f).AddComponent<FxKeyboardReadToTxt>().type = PropertyKey.KeyType.jump;
            Hint("hint_jump_pad", 1, 2.5f).AddComponent<FxJoypadReadToTxt>().type = PropertyKey.KeyType.jump;
            var tip = Hint("touch_tip", 0, 3.5f);
            tip.GetComponent<TextMesh>().text = "tap the arrows to walk";
            // The tip starts off; build_units lists it under the android build version.
            tip.SetActive(false);
            Obj("build_units", null).AddComponent<FxActiveObiectBuild>().groups = new[] {
                new FxActiveObiectBuild.UnitsGroup { buildVersion = FxActiveObiectBuild.BuildVersion.android, units = new[] { tip } } };
            var marker = Obj("guy_marker", null, typeof(SpriteRenderer), typeof(FxFollow)).GetComponent<FxFollow>();
            marker.someObject = guy;
            // The marker keeps 1.2 above the player's position.
            marker.offsetPosition = new Vector3(0, 1.2f, 0);
            var shadow = Child("guy_shadow", null, 0, 0.05f, typeof(SpriteRenderer), typeof(FxFollowPositionUnit)).GetComponent<FxFollowPositionUnit>();
            shadow.rootUnit = guy;
            // The shadow gets the player as its root and the name shoe to look for; it starts just
            // above the floor, at 0.05.
            shadow.nameUnit = "shoe";
            HelpAndTouchPad(hud);
            Room();
        }

        static GameObject Hint(string name, float x, float y)
        {
            return Child(name, null, x, y, typeof(MeshRenderer), typeof(TextMesh));
        }

        static T Decor<T>(string name, Transform parent, float x, float y) where T : Component
        {
            var go = Child(name, parent, x, y, typeof(MeshRenderer), typeof(T));
            // Each call makes its own Material with the Unlit/Transparent shader, named after the
            // object, so decor pieces don't share one.
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = name };
            return go.GetComponent<T>();
        }

        // The help button (touch only) opens the panel with the fire key of the keyboard and the pad and a link to
        // the game's site; the touch pad's canvas holds the walk, fire, jump and throw buttons.
        static void HelpAndTouchPad(Transform hud)
        {
            // UI buttons take clicks only through an EventSystem; the touch pause buttons in
            // PauseButtons rely on this one.
            Obj("EventSystem", null, typeof(EventSystem));
            var help = Obj("help", hud, typeof(RectTransform));
            // The help panel starts off; its only link to the open button is the FxHitActive
            // below, whose Hit runs on each click.
            help.SetActive(false);
            // Both labels show a question mark until their reader components fill in the fire
            // binding.
            Label("fire_key", help.transform, "?").gameObject.AddComponent<FxKeyboardReadtoUIText>().type = PropertyKey.KeyType.fire;
            Label("fire_pad", help.transform, "?").gameObject.AddComponent<FxJoypadReadToUIText>().type = PropertyKey.KeyType.fire;
            var site = ButtonWith("ButtonSite", help.transform, "www");
            site.onClick.AddListener(site.gameObject.AddComponent<FxUrl>().Hit);
            var open = ButtonWith("ButtonHelp", hud, "?");
            Obj("ico", open.transform, typeof(RectTransform), typeof(Image));
            open.gameObject.AddComponent<UIShowHIdeWhenControll>();
            var hit = open.gameObject.AddComponent<FxHitActive>();
            hit.unit = help;
            open.onClick.AddListener(hit.Hit);

            var pad = Obj("VControl", null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(Animator));
            // The animator starts in VControl_show and follows the bool show: false leads to
            // VControl_hide, true back to VControl_show.
            pad.GetComponent<Animator>().SetStateTable("VControl_show", ("show", false, "VControl_hide"), ("show", true, "VControl_show"));
            var controls = Obj("Controls", pad.transform, typeof(RectTransform)).transform;
            // The positions are in canvas units. Neighbours are 160 apart and each button is 140
            // square, so two buttons have 20 between them. Throw sits above fire at y 260.
            var buttons = new[] { (VButton.TypesButton.left, 100f, 100f), (VButton.TypesButton.right, 260f, 100f),
                (VButton.TypesButton.fire, 1660f, 100f), (VButton.TypesButton.jump, 1820f, 100f), (VButton.TypesButton.throwGun, 1660f, 260f) };
            foreach (var (type, x, y) in buttons)
            {
                var b = Child("Button_" + type, controls, x, y, typeof(RectTransform), typeof(Image), typeof(VButton));
                b.GetComponent<RectTransform>().sizeDelta = new Vector2(140, 140);
                b.GetComponent<VButton>().type = type;
            }
            // VControl is added only after its buttons exist, because Unity runs Awake as soon as
            // a component is added to an active object.
            pad.AddComponent<VControl>();
        }

        static GameObject Off(string name, float x, float y, params System.Type[] components)
        {
            var go = Child(name, null, x, y, components);
            // The object is turned off at once, so its components don't run until a trigger turns
            // it on.
            go.SetActive(false);
            return go;
        }

        static FxTriggerBase.ActionObject Turn(GameObject unit, bool on)
        {
            return new FxTriggerBase.ActionObject { component = FxTriggerBase.ComponentType.GameObject, target = unit,
                action = on ? FxTriggerBase.ActionType.turnOn : FxTriggerBase.ActionType.turnOff };
        }

        // A trigger at x on the room's floor (its area 2 wide, 2 high) that switches units when it fires.
        static T Trigger<T>(string name, float x, params FxTriggerBase.ActionObject[] actives) where T : FxTriggerBase
        {
            // The trigger stands at floor height 0 on x.
            var t = Child(name, null, x, 0).AddComponent<T>();
            t.actives = actives;
            // Only FxTriggerGuy and FxTriggerAction get the area; TriggerTargets and
            // FxTriggerTarget keep their own defaults.
            if (t is FxTriggerGuy g) { g.areaStart = new Vector2(-1, 0); g.areaEnd = new Vector2(1, 2); }
            if (t is FxTriggerAction a) { a.areaStart = new Vector2(-1, 0); a.areaEnd = new Vector2(1, 2); }
            return t;
        }

        static void Room()
        {
            // The ground is centred at 56 and 34 wide, so it spans 39 to 73. The walls at 39.5 and
            // 72.5 are 1 wide, so they close both ends, from 0 to 10 high.
            Block("room_ground", new Vector2(56, -0.5f), new Vector2(34, 1));
            Block("room_wall_left", new Vector2(39.5f, 5), new Vector2(1, 10));
            Block("room_wall_right", new Vector2(72.5f, 5), new Vector2(1, 10));
            // This object needs an existing zones object. Its name, room, is the zone the
            // checkpoint door in LevelFlow names, so renaming it breaks the door's camera zone.
            var room = Obj("room", GameObject.Find("zones").transform, typeof(LimitUnit));
            room.GetComponent<LimitUnit>().displacementCamera = new Vector2(0, 1.5f);
            // The corners go round in order: top left, top right, bottom right, bottom left.
            Child("1", room.transform, 42, 7);
            Child("2", room.transform, 70, 7);
            Child("3", room.transform, 70, 1);
            Child("4", room.transform, 42, 1);
            var stop = Child("camera_stop", null, 49, 2, typeof(BoxCollider2D), typeof(StopMovingZone));
            // A 4 by 4 box at 49, 2 covers x 47 to 51; it is flagged to stop the camera on x only.
            stop.GetComponent<BoxCollider2D>().size = new Vector2(4, 4);
            stop.GetComponent<BoxCollider2D>().isTrigger = true;
            stop.GetComponent<StopMovingZone>().stopOx = true;
            var pan = Child("camera_pan", null, 58, 1).AddComponent<TriggerMoveCamera>();
            pan.layers = new[] { "Player" };
            pan.moveSpeed = 2;
            // When the player enters its 4 by 3 box, the camera is moved by (0, 4) at speed 2.
            pan.cameraMovePosition = new Vector2(0, 4);
            pan.collideSize = new Vector2(4, 3);

            // the plate and the lever light a lamp each; with both lamps on the fireworks go off to a fanfare
            var lamp1 = Off("lamp_1", 45, 3, typeof(SpriteRenderer));
            var lamp2 = Off("lamp_2", 53, 3, typeof(SpriteRenderer));
            var plate = Trigger<FxTriggerAction>("plate", 45, Turn(lamp1, true));
            // The plate answers only to objects on the Player layer.
            plate.layers = new[] { "Player" };
            var lever = Trigger<FxTriggerGuy>("lever", 53, Turn(lamp2, true));
            lever.activeWhenPressUp = true;
            Obj("on", lever.transform, typeof(SpriteRenderer));
            Obj("off", lever.transform, typeof(SpriteRenderer));
            var fireworks = Off("fireworks", 49, 5);
            Obj("spark_1", fireworks.transform, typeof(SpriteRenderer));
            Obj("spark_2", fireworks.transform, typeof(SpriteRenderer));
            // The names must match the spark children; the sparks are scheduled at 0.2 and 0.5.
            fireworks.AddComponent<FxChildActivator>().units = new[] {
                new FxChildActivator.Unit { unitName = "spark_1", time = 0.2f }, new FxChildActivator.Unit { unitName = "spark_2", time = 0.5f } };
            // The fanfare starter sits inside the inactive fireworks, so it runs only once they
            // are on. Its name must match the fanfare unit that MusicUnits adds to the
            // MusicManager.
            var fanfare = Obj("fanfare", fireworks.transform).AddComponent<MusicStarter>();
            fanfare.isPlayMusicLevelName = false;
            fanfare.musicName = "fanfare";
            fanfare.timeToPlay = 3;
            var all = Obj("lamps", null).AddComponent<FxActiveWhenAllActive>();
            all.lookUnits = new[] { lamp1, lamp2 };
            // When both lamps are active, the fireworks are turned on.
            all.toActive.unit = fireworks;

            // shooting both barrels opens the gate and lets the bird fly; the first leaves a scorch mark
            var barrels = new[] { 60f, 61f }.Select(x => Barrel(x)).ToArray();
            var gate = Child("gate", null, 70.5f, 1.5f, typeof(SpriteRenderer));
            var bird = Off("bird", 64, 2);
            Obj("sprite", bird.transform, typeof(SpriteRenderer));
            var fly = bird.AddComponent<FxFollowToPos>();
            fly.isLocalTarget = true;
            // With isLocalTarget set, the target (0, 3) is measured from the bird's own start: 3
            // above 64, 2.
            fly.targetPosition = new Vector2(0, 3);
            fly.speed = 2;
            fly.moveType = FxFollowThePlayer.MoveType.line;
            // The one trigger both closes off the gate and sends the bird; TriggerTargets gets no
            // area from Trigger.
            Trigger<TriggerTargets>("barrels", 60.5f, Turn(gate, false), Turn(bird, true)).targets = barrels;
            // The scorch is made off at 60, 0.8 and watches only the first barrel.
            Trigger<FxTriggerTarget>("scorch_check", 60, Turn(Off("scorch", 60, 0.8f, typeof(SpriteRenderer)), true)).target = barrels[0];

            // the quake plate shakes the camera each time the player steps on it
            var quake = Off("quake", 63, 0).AddComponent<ActivShake>();
            quake.time = 1;
            quake.amplitude = 0.3f;
            quake.rotate.isUsed = quake.zoom.isUsed = true;
            // With isSwitcher set, the plate switches the shake object again on each step, not
            // just once.
            Trigger<FxTriggerGuy>("quake_plate", 63, Turn(quake.gameObject, true)).isSwitcher = true;
            var sticky = Child("sticky", null, 66, 1).AddComponent<TriggsForGuy>();
            sticky.area = new Rect(0, 0, 2, 2);
            sticky.isLocked = true;
            // The sticky area is 2 by 2 from its corner at 66, 1, and it holds movement for 1
            // second.
            sticky.timeLockMove = 1;
            // The scene load starts off; only the door trigger turns it on, and then menu_main
            // loads after 1 second.
            var toMenu = Off("to_menu", 69, 0).AddComponent<FxChoiceSceneLoad>();
            toMenu.sceneName = "menu_main";
            toMenu.time = 1;
            Trigger<FxTriggerGuy>("door", 69, Turn(toMenu.gameObject, true)).activeWhenPressUp = true;

            var drone = Child("drone", null, 50, 5).AddComponent<FxFollowThePlayer>();
            Obj("sprite", drone.transform, typeof(SpriteRenderer));
            drone.offset = new Vector2(2, 2);
            drone.guyOffset = new Vector2(0, 2);
            drone.speed = 4;
            drone.angle = 20;
            var torch = Decor<AnimatedOffset>("torch", null, 44, 3);
            // A 2 by 2 sheet gives the torch four frames.
            torch.colCount = torch.rowCount = 2;
            var fan = Decor<AnimatorOffsetPlay>("fan", null, 55, 5).gameObject.AddComponent<Animation>();
            fan.clip = AnimationClip.Create("fan_spin", 1, WrapMode.Loop);
            // The loop clip is set, but with playAutomatically off it doesn't start by itself.
            fan.playAutomatically = false;
            var water = Obj("water", null).AddComponent<Fx_ColliView2>();
            water.mat = new Material(Shader.Find("Unlit/Transparent")) { name = "water" };
            // The water's area is a 3D BoxCollider, 3 wide and 0.4 high at 56, 0.2, unlike the 2D
            // colliders around it.
            var area = Child("area", water.transform, 56, 0.2f).AddComponent<BoxCollider>();
            area.size = new Vector3(3, 0.4f, 1);
        }

        // A barrel standing in the player's way: one shot breaks it, walking into it kills.
        static GameObject Barrel(float x)
        {
            // The barrel is centred at 0.8 and 0.8 tall, so it fills 0.4 to 1.2 above the floor.
            var go = Child("barrel", null, x, 0.8f, typeof(BoxCollider2D), typeof(SpriteRenderer), typeof(EnemySimpleBox));
            go.layer = LayerEnemy;
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            go.GetComponent<EnemySimpleBox>().energy = 1;
            return go;
        }
    }
}
