// The start: what Unity's player does for this game. It builds the objects each scene holds with the game's own
// components (Scenes.cs), loads the first scene "menu_main", runs frames, passes typed keys, pad buttons and axes and
// touches to the engine stand-in's input and prints what the game does: scene loads, log lines and what changes.
// "mobile" among the arguments runs the touch build (its scenes, an Android player).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Calretro.Game.ControlPad.Pads;
using UnityEngine;

namespace Calretro.Example
{
    public static class Program
    {
        /// <summary>
        /// The touches held at this moment. Each touch input adds its point on press and removes it
        /// on release, and the whole list is passed on every change, so two touches held together
        /// both reach Input.SetTouches.
        /// </summary>
        static readonly List<Vector2> touching = new List<Vector2>();

        public static void Main(string[] args)
        {
            // This must run before the first LoadScene, so that menu_main is already built as the
            // touch build.
            if (args.Contains("mobile")) { Scenes.touchGui = true; Application.platform = RuntimePlatform.Android; }
            Scenes.Register();
            Engine.LoadScene("menu_main");
            var watch = new Watcher();
            Console.WriteLine("Type keys (Unity KeyCode names: UpArrow DownArrow LeftArrow RightArrow Return Escape Space X Z ...),");
            Console.WriteLine("'wait' for a second, 'click:NAME' to click a button, 'pad:NAME[,NAME2]' to plug pads, 'pad:' to unplug them,");
            Console.WriteLine("Joystick1Button0 a pad's button, Joy1X=1 / Joy1Y=-1 / Joy1Axis6=1 its stick and d-pad, touch:NAME to touch the touch pad,");
            Console.WriteLine("A+B to hold inputs together, INPUT*N to hold N frames, 'quit' to stop.");
            watch.Run(50);
            // Every argument other than "mobile" is a scene name. The scenes load in the order
            // given and each runs for 10 frames.
            foreach (var scene in args.Where(a => a != "mobile")) { Engine.LoadScene(scene); watch.Run(10); } // e.g. level_foes
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                foreach (var token in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (token == "quit") return;
                    if (token == "wait") { watch.Run(50); continue; }
                    if (token.StartsWith("click:")) { Click(token.Substring(6)); watch.Run(15); continue; }
                    // "pad:" with nothing after it passes an empty name list, which unplugs every
                    // pad. "pad:A,B" plugs in two pads.
                    if (token.StartsWith("pad:")) { Console.WriteLine("> " + token); Input.SetJoystickNames(token.Length > 4 ? token.Substring(4).Split(',') : new string[0]); watch.Run(30); continue; }
                    // A+B*N holds the inputs together for N frames
                    var held = token.Split('*');
                    // Hold returns null for an unknown part, and one unknown part skips the whole
                    // token, so nothing is pressed.
                    var inputs = held[0].Split('+').Select(Hold).ToArray();
                    if (inputs.Contains(null)) { Console.WriteLine("? unknown input " + token); continue; }
                    Console.WriteLine("> " + token);
                    // Everything is pressed before any frame runs, so "A+B" reaches the game as a
                    // single chord.
                    foreach (var input in inputs) input.Item1();
                    // If the count after '*' is missing or not a number, the hold lasts 3 frames.
                    // "Space*20" holds for 20 frames and "X*abc" holds for 3.
                    watch.Run(held.Length > 1 && int.TryParse(held[1], out int n) ? n : 3);
                    foreach (var input in inputs) input.Item2();
                    // These 12 frames after the release let the game see the key go up before the
                    // next token presses anything.
                    watch.Run(12);
                }
            }
            watch.Run(100);
        }

        // One input: how to press it and how to let it go. A key (Unity's KeyCode name; JoystickNButtonM is also pad N's
        // button "N button M" that the pad classes read), a pad's axis (JoyNX, JoyNY, JoyNAxisK = value: the stick and
        // d-pad as the pad classes name them), or a touch on the on-screen graphic of that name; null if unknown.
        static Tuple<Action, Action> Hold(string input)
        {
            // The pad id is a single digit, then comes X, Y or AxisK, then a number that may be
            // signed or decimal. "Joy1Axis6=1" gives pad 1, axis 6, value 1, and "Joy2X=-.5" is
            // also accepted.
            var axis = Regex.Match(input, @"^Joy(\d)(X|Y|Axis(\d{1,9}))=(-?\d*\.?\d+)$");
            if (axis.Success)
            {
                int id = int.Parse(axis.Groups[1].Value);
                string name = axis.Groups[2].Value == "X" ? ControlBase.GetXAxis(id) : axis.Groups[2].Value == "Y" ? ControlBase.GetYAxis(id)
                    : ControlBase.GetAxis(id, int.Parse(axis.Groups[3].Value));
                // The value is parsed with the invariant culture, so "0.5" reads the same under
                // every system locale.
                float value = float.Parse(axis.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture);
                // Release puts the axis back to 0 rather than to its earlier value.
                return Tuple.Create<Action, Action>(() => Input.SetAxis(name, value), () => Input.SetAxis(name, 0));
            }
            if (input.StartsWith("touch:"))
            {
                // The first graphic with that name is used. If no graphic has it, null is returned
                // and the token is reported as unknown.
                var graphic = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Graphic>().FirstOrDefault(g => g.name == input.Substring(6));
                if (graphic == null) return null;
                var corners = new Vector3[4];
                graphic.rectTransform.GetWorldCorners(corners);
                // GetWorldCorners fills in bottom-left, top-left, top-right, bottom-right, so the
                // average of corners 0 and 2 is the centre of the graphic.
                Vector2 place = (corners[0] + corners[2]) / 2;
                // Holding the same graphic twice adds the same point twice, and each release
                // removes one copy of it.
                return Tuple.Create<Action, Action>(() => { touching.Add(place); Input.SetTouches(touching.ToArray()); },
                    () => { touching.Remove(place); Input.SetTouches(touching.ToArray()); });
            }
            // The name is matched without regard to case, so "space" and "Space" are the same key.
            if (!Enum.TryParse(input, true, out KeyCode key)) return null;
            // The check uses the KeyCode's own name, so "joystick1button0" matches as well.
            var pad = Regex.Match(key.ToString(), @"^Joystick(\d)Button(\d+)$");
            string button = pad.Success ? ControlBase.GetButtonName(int.Parse(pad.Groups[1].Value), int.Parse(pad.Groups[2].Value)) : null;
            return Tuple.Create<Action, Action>(() => { Input.Press(key); if (button != null) Input.PressButton(button); },
                () => { Input.Release(key); if (button != null) Input.ReleaseButton(button); });
        }

        // a click or touch on the on-screen button of that name
        static void Click(string name)
        {
            Console.WriteLine("> click " + name);
            foreach (var b in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>())
                if (b.name == name) { b.OnSubmit(null); return; }
            Console.WriteLine("? no button " + name);
        }
    }

    // Runs frames and prints what changed on screen, a line a thing, read from the game's own objects.
    public class Watcher
    {
        /// <summary>
        /// These hold the last printed values. Because scene and screen start empty, both are
        /// printed on the first frame. Nothing is printed while nothing is selected.
        /// </summary>
        string scene = "", selected = "", screen = "";
        /// <summary>
        /// Last text shown for each component. Show prints a line only when this text changes.
        /// </summary>
        readonly Dictionary<Component, string> texts = new Dictionary<Component, string>();
        readonly Dictionary<Calretro.Game.Music.Units.MusicUnit, string> tracks = new Dictionary<Calretro.Game.Music.Units.MusicUnit, string>();
        /// <summary>
        /// The interstitial that already has an opening handler. A new ad object gets its own
        /// handler once.
        /// </summary>
        GoogleMobileAds.Api.InterstitialAd interstitial;
        /// <summary>
        /// Whether the previous frame was paused. This lets the pitch be printed once more on the
        /// frame after unpausing.
        /// </summary>
        bool paused;

        public Watcher()
        {
            // The handlers are attached once per Watcher. A second Watcher would print every ad
            // event twice.
            var video = GoogleMobileAds.Api.RewardBasedVideoAd.Instance;
            video.OnAdOpening += (s, e) => Console.WriteLine("[ad] rewarded video shown");
            video.OnAdRewarded += (s, r) => Console.WriteLine("[ad] reward given: " + r.Type + " " + r.Amount);
        }

        public void Run(int frames)
        {
            // The loop stops early once the game quits, even if frames remain.
            for (int i = 0; i < frames && !Application.isQuitting; i++)
            {
                Engine.Frame();
                if (Application.loadedLevelName != scene)
                {
                    scene = Application.loadedLevelName;
                    // A destroyed Unity object compares equal to null, so entries for objects from
                    // the unloaded scene are dropped here.
                    foreach (var gone in texts.Keys.Where(c => c == null).ToArray()) texts.Remove(gone);
                    Console.WriteLine("[scene] " + scene);
                }
                // For example "1280x720 fullscreen", or "1280x720" when windowed.
                var size = $"{Screen.width}x{Screen.height}{(Screen.fullScreen ? " fullscreen" : "")}";
                if (size != screen) { screen = size; Console.WriteLine("[screen] " + screen); }
                var sel = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
                if ((sel != null ? sel.name : "") != selected) { selected = sel != null ? sel.name : ""; Console.WriteLine("[selected] " + selected); }
                foreach (var m in UnityEngine.Object.FindObjectsOfType<Calretro.Game.Gui.Menu>()) Show(m, m.IsOpen ? "open" : "closed");
                // a Text named "Text" is the label of its parent (a button, the resolution row)
                foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
                    Show(t, t.text, t.name == "Text" && t.transform.parent != null ? "[text] " + t.transform.parent.name : null);
                foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>()) Show(t, t.text);
                foreach (var s in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Slider>()) Show(s, Number(s.value), "[slider] " + s.name);
                foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Toggle>()) Show(t, t.isOn ? "on" : "off", "[toggle] " + t.name);
                // the player: on ground or its clip state, position (whole units), guns in hand; the enemies left
                foreach (var g in UnityEngine.Object.FindObjectsOfType<Calretro.Game.Units.Player.Guy>())
                {
                    // Positions are rounded to whole units, so movement under half a unit prints
                    // nothing.
                    Show(g, g.isDie ? "dead" : $"{(g.IsGrounded && !g.IsClimb ? "on ground" : g.mgAnims.CurrentState.ToString())} x={Mathf.RoundToInt(g.transform.position.x)} y={Mathf.RoundToInt(g.transform.position.y)} guns={g.mgGuns.anyActiveCount}", "[player] " + g.name);
                    // Empty gun slots are left out, so a player with no guns shows an empty list.
                    Show(g.mgGuns, string.Join(" ", new[] { g.mgGuns.ActiveGunNameA, g.mgGuns.ActiveGunNameB, g.mgGuns.ActiveGunNameBig }.Where(n => n != null)), "[player] " + g.name + " holds");
                }
                if (Calretro.Game.Camera.CameraLookPlayer.instance is Calretro.Game.Camera.CameraLookPlayer cam)
                {
                    Show(cam, UnityEngine.Object.FindObjectsOfType<Calretro.Game.Units.Enemys.Enemy>().Length.ToString(), "[level] enemies");
                    // The zone is read through reflection. It prints "none" when there is no zone
                    // or the zone has no current limit unit.
                    var zone = cam.zone != null ? Field<Component>(cam.zone, "currentLimitUnit") : null;
                    Show(cam.transform, $"x={Mathf.RoundToInt(cam.transform.position.x)} y={Mathf.RoundToInt(cam.transform.position.y)} zone={(zone != null ? zone.name : "none")}", "[camera] position");
                }
                // the shake rig moves or turns the camera off its rest
                if (UnityEngine.Object.FindObjectOfType<Calretro.Game.Camera.Shaking>() is Component rig)
                    Show(rig, rig.transform.localPosition.magnitude > 0.001f || Quaternion.Angle(rig.transform.localRotation, Quaternion.identity) > 0.01f ? "shaking" : "at rest", "[camera] shake");
                // Each points bar counts its active children. Three active pips out of five print
                // as "3 on".
                if (UnityEngine.Object.FindObjectOfType<Calretro.Game.Gui.GUIManager>() is Component hud)
                    foreach (var points in new[] { ("fuel", "UI_Fuel/_fuel"), ("boots", "UI_Boots/_jumps"), ("grenade", "UI_Grenade/_granade") })
                        if (hud.transform.Find(points.Item2) is Transform p) Show(p, p.Cast<Transform>().Count(c => c.gameObject.activeSelf) + " on", "[hud] " + points.Item1 + " points");
                if (Calretro.Game.Gui.SingleScene.Pause.UIPauseLevel.instance != null) Show(Calretro.Game.Gui.SingleScene.Pause.UIPauseLevel.instance, Time.timeScale == 0f ? "on" : "off", "[level] pause");
                Music();
                if (Calretro.Game.Fx.FxLoaderView.instance != null) Show(Calretro.Game.Fx.FxLoaderView.instance, Calretro.Game.Fx.FxLoaderView.instance.isShow ? "shown" : "hidden", "[loader] FxLoaderView");
                Ads();
                // A boss's energy is the sum of currentEnergy over all its Enemy children,
                // including the inactive ones.
                foreach (var boss in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is Calretro.Game.Units.Bosses.L2.BossL2
                    || b is Calretro.Game.Units.Bosses.L4.BossL4 || b is Calretro.Game.Units.Bosses.L7.BossL7Machine))
                    Show(boss, "energy " + boss.GetComponentsInChildren<Calretro.Game.Units.Enemys.Enemy>(true).Sum(e => Field<int>(e, "currentEnergy"))
                        + (boss.GetComponentInChildren<Calretro.Game.Anim.AnimSprite>() is Calretro.Game.Anim.AnimSprite clip ? ", " + clip.CurrentClipName : ""), "[boss] " + boss.name);
            }
        }

        // Each track as it plays (faded in to the music volume), pauses or stops; the sounds' pitch while the level is paused.
        void Music()
        {
            foreach (var unit in UnityEngine.Object.FindObjectsOfType<Calretro.Game.Music.Units.MusicUnit>())
            {
                // The name is remembered so that a track which is destroyed later can still be
                // named in its "stopped" line.
                tracks[unit] = unit.unitName;
                float volume = unit.GetComponent<AudioSource>().volume;
                // "plays" appears only when the volume equals the music volume exactly, which is
                // after the fade-in. While the fade runs, no line is printed.
                if (unit.isPlaying && volume == Calretro.Game.Inputs.MusicSound.Preferency.instance.volumeMusic) Show(unit, "plays, volume " + Number(volume), "[music] " + unit.unitName);
                else if (unit.pause) Show(unit, "paused", "[music] " + unit.unitName);
            }
            foreach (var gone in tracks.Keys.Where(u => u == null).ToArray()) { Console.WriteLine("[music] " + tracks[gone] + ": stopped"); tracks.Remove(gone); }
            bool pause = Time.timeScale == 0f;
            // This branch also runs on the first frame after unpausing, so the pitch that gets
            // restored is printed.
            if (pause || paused)
            {
                var sounds = UnityEngine.Object.FindObjectsOfType<Calretro.Game.Sound.SoundVolume>().Select(s => s.GetComponent<AudioSource>())
                    .Concat(UnityEngine.Object.FindObjectsOfType<Calretro.Game.Sound.SoundMultiAudio>().Select(s => s.GetComponent<AudioSource>()));
                // Only distinct pitches are listed: sounds at 1, 1 and 0.5 give "1 0.5". When
                // there are no sounds the text is empty and nothing is shown.
                var pitch = string.Join(" ", sounds.Select(s => Number(s.pitch)).Distinct());
                if (pitch != "" && UnityEngine.Object.FindObjectOfType<Calretro.Game.Gui.GUIManager>() is Component hud) Show(hud, pitch, "[sound] pitch");
            }
            paused = pause;
        }

        // An interstitial shown (AdvertAdmob counts results screens down to it), a rewarded video shown (constructor).
        void Ads()
        {
            var admob = Calretro.Game.Adverts.AdvertAdmob.instance;
            // Before the managers exist there is no AdvertAdmob, and nothing is shown.
            if (admob == null) return;
            Show(admob, "shows after " + Field<int>(admob, "countToShow") + " more results", "[ad] interstitial");
            var ad = Field<GoogleMobileAds.Api.InterstitialAd>(admob, "interstitial");
            // The opening handler is hooked only when a new interstitial object appears, never
            // twice on the same object.
            if (ad != null && ad != interstitial) ad.OnAdOpening += (s, e) => Console.WriteLine("[ad] interstitial shown");
            interstitial = ad;
        }

        /// <summary>
        /// At most two decimals, always with a dot: 1 prints as "1", 0.5 as "0.5" and 0.333 as
        /// "0.33".
        /// </summary>
        static string Number(float value) { return value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); }

        // A field the game's script keeps to itself (as Unity's inspector shows it in debug mode).
        static T Field<T>(object o, string name)
        {
            // The walk goes through the base types because GetField never returns private fields
            // declared in a base class. If no type has the field, the result is default: 0 for
            // int, null for references.
            for (var type = o.GetType(); type != null; type = type.BaseType)
                if (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) is FieldInfo f) return (T)f.GetValue(o);
            return default(T);
        }

        void Show(Component c, string text, string label = null)
        {
            if (texts.TryGetValue(c, out var old) && old == text) return;
            texts[c] = text;
            // With no label given, the line starts with "[menu] " for a Menu and "[text] " for
            // anything else, followed by the object name.
            Console.WriteLine((label ?? (c is Calretro.Game.Gui.Menu ? "[menu] " : "[text] ") + c.name) + ": " + text);
        }
    }
}
