// Each test starts from a fresh world of the engine stand-in, with the start's scenes registered and saved
// data kept in a folder of its own.
using System.IO;
using Calretro.Example;
using UnityEngine;

namespace Calretro.Tests
{
    public static class World
    {
        public static void Fresh()
        {
            Engine.Reset();
            // A new random folder per call keeps saved data from one test out of the next; Restart
            // keeps this path, so it reads the same saves.
            var dir = Path.Combine(Path.GetTempPath(), "calretro-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Application.persistentDataPath = dir;
            // Fixed to English so results do not follow the machine's language.
            Application.systemLanguage = SystemLanguage.English;
            Scenes.Register();
        }

        public static void Menu()
        {
            Fresh();
            Engine.LoadScene("menu_main");
            Engine.Frames(2);
        }

        /// <summary>The game started again on the same machine: saved data stays.</summary>
        public static void Restart()
        {
            // Fresh is not called, so persistentDataPath stays and earlier saves are read back.
            Engine.Reset();
            Scenes.Register();
            Engine.LoadScene("menu_main");
            Engine.Frames(2);
        }

        /// <summary>An arena (ground, walls, pool and the player) as the test's scene.</summary>
        public static Calretro.Game.Units.Player.Guy Arena(float x = 0)
        {
            Menu();
            // Registered after Menu, because Menu's Fresh resets the engine; x is captured for the
            // builder.
            Engine.RegisterScene("arena", () => Scenes.Arena(x));
            Engine.LoadScene("arena");
            Engine.Frames(2);
            return Object.FindObjectOfType<Calretro.Game.Units.Player.Guy>();
        }

        /// <summary>Something built into the running scene, as a prefab instantiated there.</summary>
        public static T Add<T>(System.Func<T> make) { T t = default(T); Engine.Build(() => t = make()); return t; }

        /// <summary>A key typed: held a few frames, then let go.</summary>
        public static void Type(KeyCode key)
        {
            Input.Press(key);
            Engine.Frames(3);
            Input.Release(key);
            Engine.Frames(10);
        }

        /// <summary>The player put at a place, and a few frames run.</summary>
        public static void Put(Calretro.Game.Units.Player.Guy guy, float x, float y = 0.6f)
        {
            guy.transform.position = new Vector3(x, y, 0);
            Engine.Frames(3);
        }

        /// <summary>A key tapped: a few frames held, a few let go.</summary>
        public static void Tap(KeyCode key)
        {
            Input.Press(key);
            Engine.Frames(3);
            Input.Release(key);
            Engine.Frames(3);
        }

        /// <summary>A key held for a while.</summary>
        public static void Hold(KeyCode key, float seconds)
        {
            Input.Press(key);
            Engine.RunSeconds(seconds);
            Input.Release(key);
        }

        public static T Find<T>(string path) where T : Component
        {
            // With no active object at path, Find gives null and this throws.
            return GameObject.Find(path).GetComponent<T>();
        }
    }
}
