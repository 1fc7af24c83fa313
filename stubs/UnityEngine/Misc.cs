// Stand-in for the engine (Unity): time, keys, preferences, JSON, resources, art placeholders,
// camera, animator, audio, device calls and the immediate-mode GUI. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode { T = 116 }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        /// <summary>The host presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key) => keys.Add(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        /// <summary>Where the host keeps them between runs; without a file they live in memory.</summary>
        public static void KeepIn(string path)
        {
            file = path;
            values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : null;
        }

        static Dictionary<string, string> Values => values ??= new Dictionary<string, string>();

        static void Set(string key, string value)
        {
            Values[key] = value;
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values));
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            if (file != null) File.Delete(file);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>The host registers the assets that the scene would ship (prefabs, materials).</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        /// <summary>A registered asset, or a file of the game's Resources folder as a TextAsset.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (assets.TryGetValue(path, out Object asset)) return asset as T;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
            return files.Length > 0 ? new TextAsset(File.ReadAllText(files[0])) as T : null;
        }
    }

    /// <summary>Art placeholder: a material with a name.</summary>
    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    /// <summary>Art placeholder.</summary>
    public class Sprite : Object { }

    public class MeshRenderer : Component
    {
        public Material material { get; set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state that the last CrossFade went to.</summary>
        public string state { get; private set; }
        public void CrossFade(string stateName, float normalizedTransitionDuration) => state = stateName;
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) => state = stateName;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main => Engine.Live<Camera>(true).Find(c => c.CompareTag("MainCamera"));
    }

    /// <summary>Art placeholder: a clip with a name and a length.</summary>
    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("open " + url);
    }

    public static class Handheld
    {
        public static int vibrations { get; private set; }
        public static void Vibrate() => vibrations++;
    }

    /// <summary>The immediate-mode GUI: nothing is drawn; the host types into fields and presses buttons for a frame.</summary>
    public static class GUILayout
    {
        internal static string typedText, pressedButton;

        public static void Type(string text) => typedText = text;
        public static void Press(string label) => pressedButton = label;
        public static void Space(float pixels) { }
        public static void Label(string text) { }
        public static string TextField(string text) => typedText ?? text;
        public static bool Button(string text) => pressedButton == text;
    }
}
