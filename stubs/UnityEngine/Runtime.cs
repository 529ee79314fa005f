// Stand-in for the engine's runtime services (Time, Input, Debug, Application, PlayerPrefs, Screen, SystemInfo, Resources), attributes and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal static double scaledNow, realNow;
        internal static bool inFixedUpdate;
        public static float frameDeltaTime = 0.02f;
        public static float time { get { return (float)scaledNow; } }
        public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime : frameDeltaTime * timeScale; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Same clock as time here; in Unity, fixedTime read during Update is the time of the last
        /// fixed step, so it can lag time.
        /// </summary>
        public static float fixedTime { get { return (float)scaledNow; } }
        public static float realtimeSinceStartup { get { return (float)realNow; } }
        public static float timeScale { get; set; } = 1f;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        internal static readonly bool[] buttonDown = new bool[3], buttonHeld = new bool[3], buttonUp = new bool[3];
        internal static readonly List<Touch> touchList = new List<Touch>();
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return buttonDown[button]; }
        public static bool GetMouseButton(int button) { return buttonHeld[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonUp[button]; }
        public static int touchCount { get { return touchList.Count; } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            keysUp.Clear();
            for (int i = 0; i < 3; i++) { buttonDown[i] = false; buttonUp[i] = false; }
            for (int i = 0; i < touchList.Count; i++)
            {
                var t = touchList[i];
                if (t.phase == TouchPhase.Began || t.phase == TouchPhase.Moved) { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; touchList[i] = t; }
            }
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write(Text(message), false); }
        public static void LogError(object message) { Engine.Write("Error: " + Text(message), true); }
        public static void LogException(Exception exception) { Engine.Write("Exception: " + exception, true); }
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, LinuxPlayer = 13, tvOS = 31 }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; internal set; }
        /// <summary>
        /// Fixed values; Unity takes version and identifier from the player settings and platform
        /// from the player actually running.
        /// </summary>
        public static string version { get { return "0.1"; } }
        public static string identifier { get { return "com.example.petgame"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Only sets QuitRequested and logs, and the process goes on running, unlike Unity, which
        /// closes the player.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            Engine.Write("[Application.Quit]", false);
        }
        /// <summary>
        /// Records and logs the URL and opens nothing, unlike Unity, which hands it to the system
        /// to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Engine.Write("[Application.OpenURL] " + url, false);
        }
    }

    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Does nothing, while Unity writes the prefs to storage; here they outlive the run only
        /// through SaveTo.
        /// </summary>
        public static void Save() { }

        /// <summary>The device's prefs kept in a JSON file between runs: read (when the file is there) and written back.</summary>
        public static void LoadFrom(string file)
        {
            if (!File.Exists(file)) return;
            foreach (var property in Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)).Properties())
                values[property.Name] = property.Value.Type == Newtonsoft.Json.Linq.JTokenType.Integer ? (object)(int)property.Value
                    : property.Value.Type == Newtonsoft.Json.Linq.JTokenType.Float ? (float)property.Value : (string)property.Value;
        }
        public static void SaveTo(string file) { File.WriteAllText(file, Newtonsoft.Json.JsonConvert.SerializeObject(values)); }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Builds the object through Activator with non-public constructors allowed, and calls
        /// neither Awake nor OnEnable, which Unity's CreateInstance does.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class AudioClip : Object { }

    /// <summary>Loads the files under the build's Resources folder: text as TextAsset, PNG as Texture2D or Sprite, any other file as AudioClip.</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            var dir = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                .OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Fits(f, type));
            return file == null ? null : LoadFile(file, type);
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var full = Path.Combine(Root, path);
            IEnumerable<string> files = Directory.Exists(full) ? Directory.GetFiles(full) : new string[0];
            return files.OrderBy(f => f, StringComparer.Ordinal).Where(f => Fits(f, typeof(T)))
                .Select(f => LoadFile(f, typeof(T))).OfType<T>().ToArray();
        }

        /// <summary>A ScriptableObject asset, kept here as JSON: each property sets the field of that name.</summary>
        static ScriptableObject LoadAsset(Type type, string json)
        {
            var asset = ScriptableObject.CreateInstance(type);
            foreach (var property in Newtonsoft.Json.Linq.JObject.Parse(json).Properties())
            {
                var field = type.GetField(property.Name);
                if (field != null) field.SetValue(asset, property.Value.ToObject(field.FieldType));
            }
            return asset;
        }

        static string ExtensionOf(string file) { return Path.GetExtension(file).ToLowerInvariant(); }
        static bool Fits(string file, Type type)
        {
            var ext = ExtensionOf(file);
            if (type == typeof(TextAsset)) return ext == ".json" || ext == ".txt" || ext == ".bytes";
            if (type == typeof(Texture2D) || type == typeof(Sprite)) return ext == ".png";
            if (type == typeof(AudioClip)) return ext == ".wav" || ext == ".ogg" || ext == ".mp3";
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ext == ".json";
            return true;
        }

        static Object LoadFile(string file, Type type)
        {
            var key = file + "|" + (ExtensionOf(file) == ".png" && type != typeof(Sprite) ? "Texture2D" : type.Name);
            if (cache.TryGetValue(key, out var found)) return found;
            var ext = ExtensionOf(file);
            var assetName = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (ext == ".png" && type == typeof(Sprite))
            {
                var texture = (Texture2D)LoadFile(file, typeof(Texture2D));
                asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else if (ext == ".png")
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(file));
                asset = texture;
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = LoadAsset(type, File.ReadAllText(file));
            else if (ext == ".json" || ext == ".txt" || ext == ".bytes") asset = new TextAsset(File.ReadAllText(file));
            else asset = new AudioClip();
            asset.name = assetName;
            cache[key] = asset;
            return asset;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Class)] public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type type) { m_Type0 = type; }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float seconds) { until = Time.realtimeSinceStartup + seconds; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until - 1e-4f; } }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal object runner;
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed;
        internal void Finish()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, C, D, E, F, I, O, P, Q, R, S, T, U, W, Y
    }
}
