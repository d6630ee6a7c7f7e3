// The start: what Unity's player does for this game. It builds the objects each scene holds with the game's own
// components (Scenes.cs), loads the first scene "menu_main", runs frames, passes typed keys to the engine
// stand-in's input and prints what the game does: scene loads, log lines and texts that change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Calretro.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            Engine.LoadScene("menu_main");
            var watch = new Watcher();
            Console.WriteLine("Type keys (Unity KeyCode names: UpArrow DownArrow LeftArrow RightArrow Return Escape Space X Z ...),");
            Console.WriteLine("'wait' for a second, 'click:NAME' to click a button, 'pad:NAME' to plug a pad, 'pad:' to unplug it, KEY*N to hold a key N frames, 'quit' to stop.");
            watch.Run(50);
            if (args.Length > 0) { Engine.LoadScene(args[0]); watch.Run(10); } // e.g. level_foes
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                foreach (var token in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (token == "quit") return;
                    if (token == "wait") { watch.Run(50); continue; }
                    if (token.StartsWith("click:")) { Click(token.Substring(6)); watch.Run(15); continue; }
                    if (token.StartsWith("pad:")) { Input.SetJoystickNames(token.Length > 4 ? new[] { token.Substring(4) } : new string[0]); watch.Run(30); continue; }
                    // KEY*N holds the key for N frames
                    var held = token.Split('*');
                    if (!Enum.TryParse(held[0], true, out KeyCode key)) { Console.WriteLine("? unknown key " + token); continue; }
                    Console.WriteLine("> " + token);
                    Input.Press(key);
                    watch.Run(held.Length > 1 && int.TryParse(held[1], out int n) ? n : 3);
                    Input.Release(key);
                    watch.Run(12);
                }
            }
            watch.Run(100);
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

    // Runs frames and prints what changed on screen.
    public class Watcher
    {
        string scene = "", selected = "";
        readonly Dictionary<Component, string> texts = new Dictionary<Component, string>();

        public void Run(int frames)
        {
            for (int i = 0; i < frames && !Application.isQuitting; i++)
            {
                Engine.Frame();
                if (Application.loadedLevelName != scene) { scene = Application.loadedLevelName; texts.Clear(); Console.WriteLine("[scene] " + scene); }
                var sel = UnityEngine.EventSystems.EventSystem.current?.currentSelectedGameObject;
                if ((sel != null ? sel.name : "") != selected) { selected = sel != null ? sel.name : ""; Console.WriteLine("[selected] " + selected); }
                foreach (var m in UnityEngine.Object.FindObjectsOfType<Calretro.Game.Gui.Menu>()) Show(m, m.IsOpen ? "open" : "closed");
                foreach (var t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()) Show(t, t.text);
                foreach (var t in UnityEngine.Object.FindObjectsOfType<TextMesh>()) Show(t, t.text);
                // the player: on ground or its clip state, position (whole units), guns in hand; the enemies left
                foreach (var g in UnityEngine.Object.FindObjectsOfType<Calretro.Game.Units.Player.Guy>())
                    Show(g, g.isDie ? "dead" : $"{(g.IsGrounded && !g.IsClimb ? "on ground" : g.mgAnims.CurrentState.ToString())} x={g.transform.position.x:0} y={g.transform.position.y:0} guns={g.mgGuns.anyActiveCount}", "[player] " + g.name);
                if (UnityEngine.Object.FindObjectOfType<Calretro.Game.Camera.CameraLookPlayer>() is Component cam)
                    Show(cam, UnityEngine.Object.FindObjectsOfType<Calretro.Game.Units.Enemys.Enemy>().Length.ToString(), "[level] enemies");
                if (Calretro.Game.Gui.SingleScene.Pause.UIPauseLevel.instance != null) Show(Calretro.Game.Gui.SingleScene.Pause.UIPauseLevel.instance, Time.timeScale == 0f ? "on" : "off", "[level] pause");
            }
        }

        void Show(Component c, string text, string label = null)
        {
            if (texts.TryGetValue(c, out var old) && old == text) return;
            texts[c] = text;
            Console.WriteLine((label ?? (c is Calretro.Game.Gui.Menu ? "[menu] " : "[text] ") + c.name) + ": " + text);
        }
    }
}
