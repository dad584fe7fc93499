// Stand-in for the Unity engine's platform services: log, saved preferences, application, screen,
// input, camera, time, resources, JSON, scene loading and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine {
    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application {
        /// <summary>The setting that names the save folder.</summary>
        public const string SaveFolderSetting = "GAME_SAVE_DIR";

        public static string version { get; set; } = "1.0.0";
        /// <summary>
        /// Always reports LinuxPlayer, whatever the machine, unlike Unity, which reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static string persistentDataPath {
            get {
                var path = Environment.GetEnvironmentVariable(SaveFolderSetting);
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PlayWorld");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only prints the address, unlike Unity, which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, written on Save and on quit.</summary>
    public static class PlayerPrefs {
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        private static Dictionary<string, string> Values {
            get {
                if (values == null || loadedFrom != FilePath) {
                    loadedFrom = FilePath;
                    values = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 1920 by 1080 unless code sets them, unlike Unity, where these are read-only and
        /// follow the real window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Time {
        public static float deltaTime { get; internal set; } = Host.FrameStep;
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    /// <summary>Mouse button 0 and its position in screen pixels, fed by the host each frame.</summary>
    public static class Input {
        private static bool down, held, up;
        public static Vector3 mousePosition { get; private set; }

        public static void Set(bool buttonDown, bool buttonHeld, bool buttonUp, Vector3 position) {
            down = buttonDown; held = buttonHeld; up = buttonUp; mousePosition = position;
        }

        internal static void EndFrame() { down = false; up = false; }

        /// <summary>
        /// Any button other than 0 always reads as not pressed, unlike Unity, which reports the
        /// right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }

    /// <summary>An orthographic camera looking down z.</summary>
    public class Camera : Behaviour {
        public float orthographicSize = 5f;

        /// <summary>
        /// Takes the first enabled camera with no tag check, unlike Unity, which takes an enabled
        /// camera tagged MainCamera and gives null if there is none.
        /// </summary>
        public static Camera main { get { return Host.FindObjectsOfTypeAlive<Camera>().FirstOrDefault(c => c.enabled); } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p) {
            var c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width * 2 - 1) * orthographicSize * aspect, c.y + (p.y / Screen.height * 2 - 1) * orthographicSize, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) {
            var c = transform.position;
            return new Vector3(((p.x - c.x) / (orthographicSize * aspect) + 1) / 2 * Screen.width, ((p.y - c.y) / orthographicSize + 1) / 2 * Screen.height, p.z - c.z);
        }
    }

    /// <summary>Prefabs the host registered under a path, as the Resources folder holds them.</summary>
    public static class Resources {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) { assets[path] = asset; }
        public static T Load<T>(string path) where T : Object { return assets.TryGetValue(path, out var a) ? a as T : null; }
    }

    /// <summary>Public and [SerializeField] fields, as Unity's JsonUtility writes them; properties are left out.</summary>
    public static class JsonUtility {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions {
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } }
        };

        private static void Fields(JsonTypeInfo info) {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (var f in Host.SerializedFields(info.Type)) {
                var property = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                property.Get = f.GetValue;
                property.Set = f.SetValue;
                info.Properties.Add(property);
            }
        }

        public static string ToJson(object obj, bool prettyPrint = false) {
            return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(options) { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager {
        /// <summary>Single: at the end of the frame the current scene goes and the named one is built.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Host.RequestScene(sceneName, mode); }
    }
}
