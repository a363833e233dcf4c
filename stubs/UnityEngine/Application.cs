// Stand-in for Unity's Application, Time, Random, Debug, Screen, PlayerPrefs (a JSON file in
// persistentDataPath), JsonUtility (over Newtonsoft.Json) and Resources (blank placeholders).
// Settings: UNITY_DATA_PATH (persistentDataPath), UNITY_REACHABILITY=NotReachable (offline).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum RuntimePlatform { LinuxPlayer = 13 }

    public static partial class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        static string dataPath;

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                    if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Path.GetTempPath(), "house-data");
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
            internal set { dataPath = value; }
        }

        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("UNITY_REACHABILITY") == "NotReachable" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Only prints the URL; Unity opens it in the system's browser or URL handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        internal static void Log(string message, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? message : type.ToString().ToUpperInvariant() + ": " + message);
            // The stack trace passed to listeners is always empty here; Unity passes the captured
            // trace, and for LogException gives the exception text and its trace separately.
            logMessageReceived?.Invoke(message, string.Empty, type);
        }
    }

    public static partial class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", LogType.Log);
        public static void LogWarning(object message) => Application.Log(message?.ToString(), LogType.Warning);
        public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
        public static void LogException(Exception e) => Application.Log(e.ToString(), LogType.Exception);
    }

    public static partial class Time
    {
        public static float deltaTime => 1f / 60f;
        /// <summary>
        /// Unity's fixedDeltaTime defaults to 0.02 and can be set; here it is read-only and equals
        /// the 1/60 s frame step.
        /// </summary>
        public static float fixedDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static int frameCount => Runtime.frame;
        internal static void Advance() => time = Runtime.frame * deltaTime;
    }

    public static partial class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        /// <summary>
        /// System.Random gives a different sequence from Unity's generator for the same seed, and
        /// value here never reaches 1, while Unity's range includes 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static partial class Screen
    {
        /// <summary>
        /// Plain fields that any code can assign; Unity's width and height are read-only.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static partial class PlayerPrefs
    {
        static Dictionary<string, JToken> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JToken> Prefs
        {
            get
            {
                if (prefs == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath)) : new Dictionary<string, JToken>();
                }
                return prefs;
            }
        }

        static void Set(string key, JToken value)
        {
            Prefs[key] = value;
            // Every change writes the file at once; Unity keeps changes in memory until Save is
            // called or the player quits.
            Save();
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out JToken v) && v.Type == JTokenType.Float ? (float)v : defaultValue;
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
    }

    public static partial class JsonUtility
    {
        // Unity serializes fields only: public ones and those marked [SerializeField].
        class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            try
            {
                return JsonConvert.DeserializeObject<T>(json, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        public static string ToJson(object obj) => obj == null ? string.Empty : JsonConvert.SerializeObject(obj, settings);
    }

    public static partial class Resources
    {
        // The game's sounds are missing art: a blank placeholder clip named by its path.
        public static Object Load(string path) => new AudioClip { name = path };
    }
}
