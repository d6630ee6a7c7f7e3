// The camera (zones, stop zone, pan, shake, parallax), the level's triggers and followers, the touch pad and the key
// hints, in the example's level and the room right of it.
using System.Collections.Generic;
using System.Linq;
using Calretro.Game.Camera;
using Calretro.Game.Hit;
using Calretro.Game.Units.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Calretro.Tests
{
    /// <summary>
    /// Dispose runs after every test here and fails it if Engine.Errors holds any entry, so a test
    /// passes only when the whole scene run logged no error.
    /// </summary>
    public class CameraTriggerTests : System.IDisposable
    {
        public void Dispose() { Assert.Empty(Engine.Errors); }

        static Transform Cam { get { return CameraLookPlayer.instance.transform; } }
        /// <summary>
        /// GameObject.Find returns only active objects, so a path that exists but is switched off
        /// gives null here, and On below reads as "present and active".
        /// </summary>
        static GameObject Go(string path) { return GameObject.Find(path); }
        static bool On(string path) { return GameObject.Find(path) != null; }

        /// <summary>
        /// Goes back to the menu first and then loads level_1, so every test starts from a freshly
        /// loaded level. The default of one second lets the level settle before the Guy is looked
        /// up; tests about the level's first moments pass a shorter time, such as 0.2.
        /// </summary>
        static Guy Level(float seconds = 1)
        {
            World.Menu();
            Engine.LoadScene("level_1");
            Engine.RunSeconds(seconds);
            return Object.FindObjectOfType<Guy>();
        }

        /// <summary>
        /// Zeroing the velocity keeps a fall or walk from before the teleport from carrying the
        /// player on. y 0.6 is the standing height used throughout these tests, and the default 0.1
        /// s lets triggers at the new spot react.
        /// </summary>
        static void Put(Guy guy, float x, float y = 0.6f, float seconds = 0.1f)
        {
            guy.transform.position = new Vector3(x, y, 0);
            guy.body.velocity = Vector2.zero;
            Engine.RunSeconds(seconds);
        }

        // The player and the camera teleported into the room and its camera limit, as a level's teleport does.
        static Guy Room(float x)
        {
            var guy = Level();
            guy.transform.position = new Vector3(x, 0.6f, 0);
            // The camera is moved with the "room" argument and aimed at y 3; the three seconds
            // after it let it settle inside the room's limit before the test reads it.
            CameraLookPlayer.instance.OnTeleportPosition(new Vector2(x, 3), "room");
            Engine.RunSeconds(3);
            return guy;
        }

        static void Shoot(string name)
        {
            // Sends OnHit through SendMessage with power 1, so any component on that object with
            // an OnHit method receives it. The 1.5 s wait lets the hit's effects play out before
            // the caller checks them.
            Go(name).SendMessage("OnHit", new HitMessage(Vector2.right, Vector2.zero, 1, null, 1, HitType.None));
            Engine.RunSeconds(1.5f);
        }

        [Fact]
        public void TheRoomsBoxLimitHoldsTheCameraRaisedByItsDisplacementAndTheStopZoneHoldsItsX()
        {
            var guy = Room(44);
            // The teleport aimed the camera at y 3, but after settling it sits at y 2.1.
            Assert.Equal(44f, Cam.position.x, 1);
            Assert.Equal(2.1f, Cam.position.y, 1);
            // With the player at x 71 the camera stops at 69.5 instead of following to 71.
            Put(guy, 71, 0.6f, 3);
            Assert.Equal(69.5f, Cam.position.x, 1);
            Put(guy, 44, 0.6f, 3);
            // Having walked back to 44, the player moves on to 49, yet the camera stays short of
            // 44.6: the stop zone holds its x. At 53 it follows the player again.
            Put(guy, 49, 0.6f, 2);
            Assert.True(Cam.position.x < 44.6f);
            Put(guy, 53, 0.6f, 3);
            Assert.Equal(53f, Cam.position.x, 1);
        }

        [Fact]
        public void ThePanTriggerMovesTheCameraToItsPointUntilThePlayerLeaves()
        {
            var guy = Room(53);
            // At x 58 the pan trigger takes the camera to the point (58, 5); back at 53 it returns
            // to (53, 2.1).
            Put(guy, 58, 0.6f, 3);
            Assert.Equal(58f, Cam.position.x, 1);
            Assert.Equal(5f, Cam.position.y, 1);
            Put(guy, 53, 0.6f, 3);
            Assert.Equal(53f, Cam.position.x, 1);
            Assert.Equal(2.1f, Cam.position.y, 1);
        }

        [Fact]
        public void TheQuakePlateShakesMovesTurnsAndZoomsTheCameraForItsTime()
        {
            var guy = Room(59);
            // The shake moves, turns and zooms the inner "Cam In" rig rather than the followed
            // camera object. The test checks each effect within 0.2 s of stepping on the plate at
            // 63, and checks that all three are undone 1.5 s later.
            var rig = Go("Main Camera/Cam In").transform;
            Put(guy, 63, 0.6f, 0.2f);
            Assert.NotEqual(Vector3.zero, rig.localPosition);
            Assert.NotEqual(0f, rig.localEulerAngles.z);
            Assert.NotEqual(5f, rig.GetComponent<UnityEngine.Camera>().orthographicSize);
            Engine.RunSeconds(1.5f);
            Assert.Equal(Vector3.zero, rig.localPosition);
            Assert.Equal(Quaternion.identity, rig.localRotation);
            // Size 5 is the resting orthographic size that the zoom returns to, checked to two
            // decimals.
            Assert.Equal(5f, rig.GetComponent<UnityEngine.Camera>().orthographicSize, 2);
        }

        [Fact]
        public void BackgroundsMoveByTheirShareOfTheCamerasMove()
        {
            var guy = Level();
            Vector2 cam = Cam.position, far = Go("bg_far").transform.position, near = Go("bg_near").transform.position;
            Put(guy, 20, 0.6f, 3);
            var moved = (Vector2)Cam.position - cam;
            // The camera must move at least 15 units, so the ratio checks below measure a real
            // move. For example, a camera move of 18 shifts bg_far by 16.2 (0.9 of it) and bg_near
            // by 9 (0.5 of it).
            Assert.True(moved.x > 15);
            Assert.Equal(0.9f * moved.x, Go("bg_far").transform.position.x - far.x, 2);
            Assert.Equal(0.5f * moved.x, Go("bg_near").transform.position.x - near.x, 2);
        }

        [Fact]
        public void TriggersLightLampsOpenTheGateAndSetOffTheFireworks()
        {
            var guy = Room(45);
            // lamp_1 is already lit on arriving in the room, while lamp_2 stays dark at the lever
            // until Up is held for 0.3 s.
            Assert.True(On("lamp_1"));
            Put(guy, 53, 0.6f, 0.5f);
            Assert.False(On("lamp_2"));
            Assert.True(On("lever/off") && !On("lever/on"));
            Input.Press(KeyCode.UpArrow);
            Engine.RunSeconds(0.3f);
            Input.Release(KeyCode.UpArrow);
            Assert.True(On("lamp_2") && On("lever/on") && !On("lever/off"));
            // The two sparks come in order: spark_2 is still absent when spark_1 appears, and each
            // gets up to 50 frames.
            Assert.True(Engine.RunUntil(() => On("fireworks/spark_1"), 50));
            Assert.False(On("fireworks/spark_2"));
            Assert.True(Engine.RunUntil(() => On("fireworks/spark_2"), 50));

            // The barrel takes two hits: the first leaves a scorch with the gate still standing,
            // and the second removes the gate.
            Shoot("barrel");
            Assert.True(On("scorch") && On("gate"));
            Shoot("barrel");
            Assert.False(On("gate"));
        }

        [Fact]
        public void MarkerShadowDroneAndBirdFollowTheirTargets()
        {
            var guy = Level();
            var shoe = guy.transform.Find("shoe");
            // The shadow's offset from the shoe is taken before the move and must stay the same
            // after it; the marker is checked at a fixed 1.2 above the player.
            var shadowOffset = Go("guy_shadow").transform.position - shoe.position;
            Put(guy, -4, 3);
            Assert.Equal(guy.transform.position + new Vector3(0, 1.2f, 0), Go("guy_marker").transform.position);
            Assert.Equal(shoe.position + shadowOffset, Go("guy_shadow").transform.position);

            guy = Room(44);
            // The drone has to come within 3.5 units of the point 2 above the player.
            Assert.True(Vector2.Distance(Go("drone").transform.position, guy.transform.position + Vector3.up * 2) < 3.5f);
            Shoot("barrel");
            Shoot("barrel");
            // The bird is started by the barrel's second hit. It climbs past 4.9 within 200
            // frames, then settles at y 5.
            Assert.True(Engine.RunUntil(() => Go("bird").transform.position.y > 4.9f, 200));
            Engine.RunSeconds(1);
            Assert.Equal(5f, Go("bird").transform.position.y, 1);
        }

        [Fact]
        public void TheTouchPadsButtonsWalkAndJumpThePlayer()
        {
            var guy = Level();
            Assert.True(On("VControl/Controls"));
            // Touches are given in screen pixels: (260, 100) walks the player right within 0.3 s,
            // (1820, 100) makes it jump above y 2, and an empty call lifts every touch so it
            // lands.
            Input.SetTouches(new Vector2(260, 100));
            Engine.RunSeconds(0.3f);
            Assert.True(guy.transform.position.x > 1);
            Input.SetTouches(new Vector2(1820, 100));
            Assert.True(Engine.RunUntil(() => guy.transform.position.y > 2, 50));
            Input.SetTouches();
            Assert.True(Engine.RunUntil(() => guy.IsGrounded, 100));
        }

        [Fact]
        public void HintsShowTheBoundKeysAndTheHelpPanelTheFireKeyAndTheSite()
        {
            Level();
            // The jump hint shows "Z" for the keyboard and "A" for the pad, and the help panel
            // shows "X" for firing on both.
            Assert.Equal("Z", Go("hint_jump").GetComponent<TextMesh>().text);
            Assert.Equal("A", Go("hint_jump_pad").GetComponent<TextMesh>().text);
            Assert.True(On("touch_tip"));
            World.Find<Button>("HUD/ButtonHelp").onClick.Invoke();
            Engine.Frames(2);
            Assert.Equal("X", World.Find<Text>("HUD/help/fire_key").text);
            Assert.Equal("X", World.Find<Text>("HUD/help/fire_pad").text);
            var log = new List<string>();
            // Debug.Output is swapped for the list while the site button is clicked, so the logged
            // open call can be looked for, and it is restored before the assertion runs.
            var output = Debug.Output;
            Debug.Output = log.Add;
            World.Find<Button>("HUD/help/ButtonSite").onClick.Invoke();
            Debug.Output = output;
            Assert.Contains("Application.OpenURL http://www.shooter.example", log);
        }

        [Fact]
        public void APlayerTakenOffAndBackInOneFrameCountsOnceInTheCamerasAverage()
        {
            var guy = Level();
            // The second player starts at x -6. The camera settling at -3, the average of both
            // players, means the first stands at 0. Counting the second player twice would move it
            // to (0 - 6 - 6) / 3 = -4.
            var second = World.Add(() => Calretro.Example.Scenes.Player("Guy2", new Vector2(-6, 0.6f), 1));
            Engine.RunSeconds(3);
            Assert.Equal(-3f, Cam.position.x, 0);
            CameraLookPlayer.instance.OnRemovePlayer(second);
            CameraLookPlayer.instance.OnAddPlayer(second);
            Engine.RunSeconds(3);
            Assert.Equal(-3f, Cam.position.x, 0);
        }

        [Fact]
        public void AHigherShakeDuringAnotherLeavesTheCameraToReturnToItsZoom()
        {
            Level();
            var size = Go("Main Camera/Cam In").GetComponent<UnityEngine.Camera>();
            // The first shake has priority 0 and zoom 3; 0.2 s later a priority-1 shake with zoom
            // 2 starts over it. After both, the size must come back to 5, not stay at 3 or 2.
            ZoomShake(0, 3);
            Engine.RunSeconds(0.2f);
            ZoomShake(1, 2);
            Engine.RunSeconds(3);
            Assert.Equal(5f, size.orthographicSize, 2);
        }

        /// <summary>
        /// Builds an ActivShake that uses only zoom, with min equal to max, so the zoom target is
        /// exactly the given value.
        /// </summary>
        static void ZoomShake(int priority, float zoom)
        {
            World.Add(() =>
            {
                var shake = new GameObject("shake").AddComponent<ActivShake>();
                shake.priority = priority;
                shake.zoom.isUsed = true;
                shake.zoom.range.min = shake.zoom.range.max = zoom;
                return shake;
            });
        }

        [Fact]
        public void TheWaterGivesEachAreaItsQuadPastAChildWithoutABox()
        {
            Level();
            var water = World.Add(() =>
            {
                var go = new GameObject("water_2", typeof(Fx_ColliView2));
                // "label" has no collider and comes before "area", which has a BoxCollider. The
                // area must still get a four-vertex quad after two frames.
                new GameObject("label").transform.parent = go.transform;
                var area = new GameObject("area", typeof(BoxCollider));
                area.transform.parent = go.transform;
                return go;
            });
            Engine.Frames(2);
            Assert.Equal(4, water.transform.Find("area").GetComponent<MeshFilter>().mesh.vertices.Length);
        }

        // rules the jobs rest on

        [Fact]
        public void AShakeInTheLevelsFirstSecondsIsIgnoredAndTheSwitchPlateShakesAgainOnEachStep()
        {
            // Here the level has run only 0.2 s, so stepping on the plate at 63 leaves the rig
            // unmoved. Stepping off to 59 and back on then shakes it, and no "quake" object is
            // active in between.
            var guy = Level(0.2f);
            var rig = Go("Main Camera/Cam In").transform;
            Put(guy, 63, 0.6f, 0.2f);
            Assert.Equal(Vector3.zero, rig.localPosition);
            Put(guy, 59, 0.6f, 3);
            Assert.False(On("quake"));
            Put(guy, 63, 0.6f, 0.2f);
            Assert.NotEqual(Vector3.zero, rig.localPosition);
        }

        [Fact]
        public void TheTouchPadHidesWhenAPadIsPluggedUnlessTheOptionAlwaysShowsIt()
        {
            var guy = Level();
            // Naming a connected joystick hides the touch controls and the help button's image
            // within 1.2 s. Setting vcontrolAlwayShow brings both back within another 1.2 s.
            Input.SetJoystickNames("Generic USB Gamepad");
            Engine.RunSeconds(1.2f);
            Assert.False(On("VControl/Controls"));
            Assert.False(World.Find<Image>("HUD/ButtonHelp").enabled);
            Calretro.Game.Inputs.MusicSound.Preferency.instance.vcontrolAlwayShow = true;
            Engine.RunSeconds(1.2f);
            Assert.True(On("VControl/Controls"));
            Assert.True(World.Find<Image>("HUD/ButtonHelp").enabled);
        }

        [Fact]
        public void TheStickyFloorHoldsTheWalkOnceForItsTime()
        {
            var guy = Room(64);
            Put(guy, 66);
            // On the first walk at x 66 the player stays put for 0.5 s and then gets past 67
            // within the next second. A second walk from the same spot moves past 66.5 within 0.3
            // s, so the hold is not repeated.
            Input.Press(KeyCode.RightArrow);
            Engine.RunSeconds(0.5f);
            Assert.Equal(66f, guy.transform.position.x, 1);
            Engine.RunSeconds(1);
            Input.Release(KeyCode.RightArrow);
            Assert.True(guy.transform.position.x > 67);
            Put(guy, 66);
            Input.Press(KeyCode.RightArrow);
            Engine.RunSeconds(0.3f);
            Input.Release(KeyCode.RightArrow);
            Assert.True(guy.transform.position.x > 66.5f);
        }

        [Fact]
        public void TheDoorTakesThePlayerToTheMenuOnlyWhenUpIsPressedInIt()
        {
            var guy = Room(69);
            // Standing in the door for 2 s changes nothing; only Up held for three frames loads
            // menu_main.
            Engine.RunSeconds(2);
            Assert.Equal("level_1", Application.loadedLevelName);
            Input.Press(KeyCode.UpArrow);
            Engine.Frames(3);
            Input.Release(KeyCode.UpArrow);
            Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "menu_main", 100));
        }

        [Fact]
        public void TheDecorAnimatesItsTexturesTheFanStartsLateAndTheWaterGetsItsQuad()
        {
            Level(0.5f);
            var torch = Go("torch").GetComponent<Renderer>().material;
            // The torch samples half the texture in each direction, and its offset changes within
            // 0.2 s; the clouds' offset has already moved past 0 in x.
            Assert.Equal(new Vector2(0.5f, 0.5f), torch.GetTextureScale("_MainTex"));
            var first = torch.GetTextureOffset("_MainTex");
            Engine.RunSeconds(0.2f);
            Assert.NotEqual(first, torch.GetTextureOffset("_MainTex"));
            Assert.True(Go("bg_far/clouds").GetComponent<Renderer>().materials[0].GetTextureOffset("_MainTex").x > 0);
            // The fan is still at 0.5 s into the level and has started by 2.1 s.
            Assert.False(Go("fan").GetComponent<Animation>().isPlaying);
            Engine.RunSeconds(1.6f);
            Assert.True(Go("fan").GetComponent<Animation>().isPlaying);
            Assert.Equal(4, Go("water/area").GetComponent<MeshFilter>().mesh.vertices.Length);
            Assert.Equal("water", Go("water/area").GetComponent<MeshRenderer>().material.name);
        }
    }
}
