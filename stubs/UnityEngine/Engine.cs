// Stand-in for UnityEngine's static services the scripts call: Time, Input (state set by the host),
// Application (levels handed to the host's PlayerLoop), PlayerPrefs (kept in a file), Screen,
// QualitySettings, LayerMask (the project's layers), Resources + TextAsset + JsonUtility (data files
// shipped beside the library). Written from the scripts' calls, not from Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time, deltaTime, unscaledDeltaTime, realtimeSinceStartup;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { None, Return, Escape, Space }

    public static class Input
    {
        static KeyCode _down = KeyCode.None;
        static bool _mouse;
        public static Vector3 mousePosition;

        /// <summary>The host: a key pressed this frame.</summary>
        public static void PressKey(KeyCode key) => _down = key;
        /// <summary>The host: the finger (mouse button 0) down or up.</summary>
        public static void SetTouch(bool down) => _mouse = down;
        internal static void EndFrame() => _down = KeyCode.None;

        public static bool anyKeyDown => _down != KeyCode.None;
        public static bool GetKeyDown(KeyCode key) => _down == key && key != KeyCode.None;
        /// <summary>
        /// True only in the frame the key is pressed, unlike Unity, where GetKey stays true while
        /// the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => GetKeyDown(key);
        public static bool GetMouseButton(int button) => button == 0 && _mouse;
        // No gamepad is attached: its buttons and axes stay at rest.
        public static bool GetButton(string name) => false;
        public static bool GetButtonDown(string name) => false;
        public static bool GetButtonUp(string name) => false;
        public static float GetAxis(string name) => 0f;
    }

    public static class Application
    {
        internal static int pendingLevel = -1;
        public static int loadedLevel = -1;
        public static void LoadLevel(int index) => pendingLevel = index;
        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width = 1440, height = 810;
    }

    public static class QualitySettings
    {
        public static float shadowDistance;
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Track", "Debris", "HUD", "LookTimerCollisionObjects" };
        public static int NameToLayer(string name) => Array.IndexOf(layers, name);
    }

    public static class PlayerPrefs
    {
        /// <summary>The host: the file the prefs live in.</summary>
        public static string path = "playerprefs.txt";
        static Dictionary<string, string> _values;

        static Dictionary<string, string> Values()
        {
            if (_values != null) return _values;
            _values = new Dictionary<string, string>();
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) _values[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            return _values;
        }

        /// <summary>The host: forget what was read, so the next call reads the file at path.</summary>
        public static void Reload() => _values = null;

        public static int GetInt(string key, int defaultValue = 0) => Values().TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values().TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        public static void SetInt(string key, int value) => Values()[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values()[key] = value.ToString("R", CultureInfo.InvariantCulture);
        /// <summary>
        /// Set values reach the file only here, unlike Unity, which also writes them when the
        /// application quits.
        /// </summary>
        public static void Save() => File.WriteAllLines(path, Values().Select(p => p.Key + "=" + p.Value));
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
            // Anything other than a TextAsset comes back null, unlike Unity, which loads any asset
            // type.
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) } as T;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }
}
