// Stand-in for UnityEngine.Application, SceneManagement, Resources, TextAsset, PlayerPrefs, Screen,
// QualitySettings and Cursor (Unity engine, not rebuilt). Shipped data is read from the game's Assets folder
// next to the program; saved data goes under persistentDataPath, which the host may point elsewhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string persistent;
        /// <summary>
        /// These are fixed answers here: isPlaying is always true and isEditor always false,
        /// whereas Unity reports whether the game is running and whether it runs in the editor.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        /// <summary>The player's platform; the host may set it (the mobile build).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        static SystemLanguage? language;
        /// <summary>Unity takes it from the machine: here its UI culture (LANG); English for the invariant one. The host may set it.</summary>
        public static SystemLanguage systemLanguage
        {
            get { return language ?? (language = Language(CultureInfo.CurrentUICulture)).Value; }
            set { language = value; }
        }
        // The culture's language by its English name (Polish, German...).
        static SystemLanguage Language(CultureInfo culture)
        {
            if (culture.Equals(CultureInfo.InvariantCulture)) return SystemLanguage.English;
            string name = culture.EnglishName.Split(' ')[0];
            return Enum.TryParse(name, out SystemLanguage l) ? l : SystemLanguage.Unknown;
        }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }
        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string persistentDataPath
        {
            // With nothing set, saved data goes to a Calretro folder under the system temp folder;
            // Unity's path is read-only and chosen per platform.
            get { return persistent ?? Path.Combine(Path.GetTempPath(), "Calretro"); }
            set { persistent = value; }
        }
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// This only sets isQuitting and logs, whereas Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
        /// <summary>
        /// This logs the URL instead of opening it, as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
        public static void ExternalEval(string script) { }
        public static string loadedLevelName { get { return Engine.currentScene; } }
        public static int loadedLevel { get { return Engine.currentSceneIndex; } }
        public static void LoadLevel(string name) { Engine.LoadSceneLater(name); }
        public static void LoadLevel(int index) { Engine.LoadSceneLater(Engine.SceneName(index)); }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
    }

    public static class Resources
    {
        // Resources.Load("path"): a file Assets/Resources/path.* shipped with the game.
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        /// <summary>
        /// The first file matching path.* is read as text into a TextAsset, whatever its kind;
        /// Unity loads the asset as its own type.
        /// </summary>
        public static Object Load(string path)
        {
            var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(f)) { name = Path.GetFileName(path) };
            return null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        /// <summary>
        /// All prefs live in one XML file here, read once into the dictionary; Unity keeps them in
        /// the registry on Windows and in a plist on macOS.
        /// </summary>
        static string File_ { get { return Path.Combine(Application.persistentDataPath, "playerprefs.xml"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(File_))
                    foreach (var e in XDocument.Load(File_).Root.Elements("pref")) values[(string)e.Attribute("key")] = e.Value;
                return values;
            }
        }
        internal static void Forget() { values = null; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; Save(); } // Unity writes them at quit; written at once here
        public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(GetString(key, null), out var v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static float GetFloat(string key, float defaultValue = 0) { return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : defaultValue; }
        public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var root = new XElement("prefs");
            foreach (var kv in Values) root.Add(new XElement("pref", new XAttribute("key", kv.Key), kv.Value));
            new XDocument(root).Save(File_);
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static bool fullScreen { get; set; } = true;
        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static Resolution currentResolution { get { return current; } }
        public static Resolution[] resolutions
        {
            get
            {
                // This is a fixed list of three sizes, not the monitor's modes as in Unity.
                return new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1600, height = 900, refreshRate = 60 },
                    new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
            }
        }
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height, refreshRate = 60 };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }
    public static class Cursor { public static bool visible { get; set; } = true; }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int index;
        public string name { get { return Engine.SceneName(index) ?? Engine.currentScene; } }
        public int buildIndex { get { return index; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { index = Engine.currentSceneIndex }; }
        public static void LoadScene(string name) { Engine.LoadSceneLater(name); }
        public static void LoadScene(int index) { Engine.LoadSceneLater(Engine.SceneName(index)); }
    }
}
