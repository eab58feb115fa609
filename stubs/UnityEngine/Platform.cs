// Stand-in for the engine's platform services (UnityEngine): time, the application and device,
// logging, PlayerPrefs, Resources, input, the screen and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }

        public static float time { get; private set; }

        /// <summary>
        /// This returns the same simulated clock as time, unlike Unity, where realtimeSinceStartup
        /// is wall-clock time and is not affected by time scaling.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }

        internal static void Tick(float dt) { deltaTime = dt; time += dt; }

        internal static void Reset() { time = 0f; deltaTime = 0f; }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Danish = 7, Dutch = 8, English = 10, Finnish = 13, French = 14, German = 15, Indonesian = 20, Italian = 21, Norwegian = 25, Polish = 26, Portuguese = 27, Russian = 30, Spanish = 34, Swedish = 35, Turkish = 37 }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        /// <summary>The folder that keeps the player's data; the host's setting GAME_DATA_PATH.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "wordgame");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// These values are fixed whatever the host is: the platform is always Android, the
        /// language English and the network reachable by local area network. Unity reads them from
        /// the device.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static string bundleIdentifier { get { return "com.wordgame.app"; } }

        /// <summary>
        /// This starts at 60 and is only stored, unlike Unity, where the default is -1 and the
        /// value sets the frame rate the player aims for.
        /// </summary>
        public static int targetFrameRate { get; set; } = 60;

        public static event LogCallback logMessageReceivedThreaded;

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        /// <summary>The device opens the address; here it is written to the log.</summary>
        public static void OpenURL(string url) { Debug.Log("[device] open URL " + url); }

        public static void Quit()
        {
            PlayerPrefs.Save();
            Player.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }

        private static void Write(LogType type, object message)
        {
            string text = message is Exception e ? e.GetType().Name + ": " + e.Message : message?.ToString() ?? "Null";
            string stack = message is Exception ex ? ex.StackTrace ?? "" : "";
            Console.Error.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (stack.Length > 0 ? "\n" + stack : ""));
            Application.Log(text, stack, type);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }

        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1080 by 1920, unlike Unity, which reports the real display
        /// or window size.
        /// </summary>
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }
    }

    /// <summary>Kept in a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        private static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
                }
                return values;
            }
        }

        internal static void Reset() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset(byte[] data) { this.data = data; }

        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }

        public byte[] bytes { get { return data; } }
    }

    /// <summary>
    /// Loads assets from the Resources folder beside the program: a ScriptableObject from JSON (its type
    /// in "m_Script", its public and [SerializeField] fields, nested assets inline), a TextAsset from
    /// .xml/.txt/.bytes. A sprite that has no file is a blank placeholder. The setting GAME_ENVIRONMENT
    /// (e.g. Development) stands for a build made for that environment: an asset NAME.Development is
    /// loaded in place of NAME where it exists (the Environment asset).
    /// </summary>
    public static class Resources
    {
        private static readonly string[] extensions = { ".json", ".xml", ".txt", ".bytes" };

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            string variant = System.Environment.GetEnvironmentVariable("GAME_ENVIRONMENT");
            string file = (string.IsNullOrEmpty(variant) ? new string[0] : extensions.Select(e => Path.Combine(folder, path + "." + variant + e)))
                .Concat(extensions.Select(e => Path.Combine(folder, path + e))).FirstOrDefault(File.Exists);
            if (file == null) return type == typeof(Sprite) ? new Sprite { name = Path.GetFileName(path) } : null;
            if (file.EndsWith(".json") && !typeof(TextAsset).IsAssignableFrom(type))
            {
                string json = File.ReadAllText(file);
                var header = JsonConvert.DeserializeAnonymousType(json, new { m_Script = "" });
                Type assetType = FindType(header.m_Script) ?? type;
                var asset = (ScriptableObject)ScriptableObject.CreateInstance(assetType);
                JsonConvert.PopulateObject(json, asset, Settings);
                asset.name = Path.GetFileName(path);
                return type.IsInstanceOfType(asset) ? asset : null;
            }
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }

        private static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        // The fields the engine serializes: public ones and [SerializeField] ones, not properties.
        private class SerializedFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public enum KeyCode { Escape = 27 }

    /// <summary>The device's touch screen and keys; the host presses them.</summary>
    public static class Input
    {
        private static bool mouseHeld, mouseUp;
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool multiTouchEnabled { get; set; }

        /// <summary>
        /// While button 0 is held, it counts as one touch in this stub, unlike Unity, which does
        /// not count the mouse as a touch.
        /// </summary>
        public static int touchCount { get { return mouseHeld ? 1 : 0; } }

        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        /// <summary>
        /// Every button reads as not pressed here, whatever its name, unlike Unity, which throws an
        /// ArgumentException for a name not set up in the input manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return false; }

        /// <summary>Moves the pointer; holds or releases button 0.</summary>
        public static void SetMouse(Vector3 position, bool held)
        {
            mousePosition = position;
            if (!held && mouseHeld) mouseUp = true;
            mouseHeld = held;
        }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void EndFrame() { mouseUp = false; keysDown.Clear(); }

        internal static void Reset() { EndFrame(); mouseHeld = false; mousePosition = Vector3.zero; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Loads at the end of the frame: the roots not kept are destroyed, then the scene is built.</summary>
        public static void LoadScene(string sceneName) { Player.RequestScene(sceneName); }

        /// <summary>
        /// Every load is reported as LoadSceneMode.Single, because this stub has no additive
        /// loading.
        /// </summary>
        internal static void Loaded(string name) { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }

        internal static void Reset() { sceneLoaded = null; }
    }
}
