// Stand-in for the game engine's services and assets: Time, Input, Camera, Application, PlayerPrefs, Resources, Debug, physics hooks, renderers, audio.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Host.deltaTime;
        public static float time => (float)Host.time;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input
    {
        public static Vector3 mousePosition => Host.mousePos;
        /// <summary>
        /// Only button 0 can read as held; every other button always gives false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Host.mouseDown;
        /// <summary>
        /// No touch is ever reported here, and GetTouch gives a default Touch for any index, while
        /// Unity reports the device's real touches.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => default;
    }

    public class Camera : Behaviour
    {
        public int pixelWidth => Host.screenWidth;
        public int pixelHeight => Host.screenHeight;
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.AllObjects())
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        public static string persistentDataPath => Host.dataPath;
        /// <summary>
        /// Always IPhonePlayer, whatever machine runs the code, unlike Unity, which reports the
        /// actual platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.IPhonePlayer;
        /// <summary>
        /// Prints the URL to standard output instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
    }

    public static class Debug
    {
        static readonly bool on = Environment.GetEnvironmentVariable("GAME_DEBUG") != null;
        /// <summary>
        /// Writes to standard error, and only when the GAME_DEBUG environment variable is set,
        /// while Unity logs every message.
        /// </summary>
        public static void Log(object message) { if (on) Console.Error.WriteLine(message); }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.txt, one "type<TAB>key<TAB>value" line each (i int, s string).
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Host.dataPath, "PlayerPrefs.txt");

        internal static void Drop() => prefs = null;

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null && loadedFrom == FilePath) return prefs;
                prefs = new Dictionary<string, object>();
                loadedFrom = FilePath;
                if (!File.Exists(FilePath)) return prefs;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Unescape(p[1]), val = Unescape(p[2]);
                    if (p[0] == "i" && int.TryParse(val, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) prefs[key] = i;
                    else if (p[0] == "s") prefs[key] = val;
                }
                return prefs;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value ?? string.Empty;
        /// <summary>
        /// Prefs reach disk only through this call; Unity also saves them when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
            {
                string type = kv.Value is int ? "i" : "s";
                string val = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(val)).Append('\n');
            }
            Directory.CreateDirectory(Host.dataPath);
            File.WriteAllText(FilePath, sb.ToString());
        }
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Only prefabs held by Host, a Sprite from a .png or a TextAsset from a .txt under the
        /// Resources folder beside the binary can load here, and the Sprite carries only a name;
        /// any other type gives null, unlike Unity, which loads any asset type.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (Host.prefabs.TryGetValue(path, out GameObject prefab))
            {
                if (prefab is T t) return t;
                if (typeof(Component).IsAssignableFrom(typeof(T))) return prefab.GetComponent<T>();
            }
            string key = typeof(T).Name + ":" + path;
            if (Host.resources.TryGetValue(key, out Object cached)) return (T)cached;
            Object found = null;
            if (typeof(T) == typeof(Sprite) && File.Exists(Path.Combine(Root, path + ".png"))) found = new Sprite { name = path };
            else if (typeof(T) == typeof(TextAsset) && File.Exists(Path.Combine(Root, path + ".txt")))
                found = new TextAsset(File.ReadAllText(Path.Combine(Root, path + ".txt"))) { name = path };
            if (found != null) Host.resources[key] = found;
            return (T)found;
        }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }
    public class MeshRenderer : Renderer { }
    public class LineRenderer : Renderer { }

    public class RuntimeAnimatorController : Object { }
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            GameObject a = collider1.gameObject, b = collider2.gameObject;
            if (ignore) { Host.ignored.Add((a, b)); Host.ignored.Add((b, a)); }
            else { Host.ignored.Remove((a, b)); Host.ignored.Remove((b, a)); }
        }
    }

    public class AudioClip : Object { }

    // Plays nothing: records what would play.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        bool paused;
        public void Play() { isPlaying = clip != null; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() { paused = isPlaying; isPlaying = false; }
        public void UnPause() { isPlaying = isPlaying || paused; paused = false; }
        /// <summary>
        /// volumeScale is ignored, and nothing is played.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => lastOneShot = clip;
    }
}
