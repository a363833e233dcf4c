// Replacement of Firebase Remote Config: keeps the defaults and reads the values "the service"
// holds from the JSON object in the file named by FIREBASE_REMOTE_CONFIG. As on a device, the
// activated values are kept (in the data folder) and stay active in later runs. Own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;
        static Dictionary<string, string> active;

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = new Dictionary<string, string>();
            foreach (var pair in values)
            {
                defaults[pair.Key] = Text(pair.Value);
            }
        }

        // Like the service, the answer takes a moment: the task ends a tenth of a second later, and
        // fails without the file, as with no connection.
        public static Task FetchAsync()
        {
            Interlocked.Increment(ref UnityEngine.Runtime.pendingIO);
            // Every call reads the file anew, while Firebase's FetchAsync without arguments serves
            // values cached for up to twelve hours.
            return Task.Run(async () =>
            {
                try
                {
                    await Task.Delay(100);
                    fetched = Read(Environment.GetEnvironmentVariable("FIREBASE_REMOTE_CONFIG"));
                }
                finally
                {
                    Interlocked.Decrement(ref UnityEngine.Runtime.pendingIO);
                }
            });
        }

        static Dictionary<string, string> Read(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new Exception("Remote config fetch failed: no connection");
            }
            var values = new Dictionary<string, string>();
            foreach (var property in JObject.Parse(File.ReadAllText(path)).Properties())
            {
                JToken value = property.Value;
                values[property.Name] = value.Type == JTokenType.String ? (string)value
                    : value.Type == JTokenType.Boolean ? ((bool)value ? "true" : "false")
                    : value.Type == JTokenType.Integer || value.Type == JTokenType.Float
                        ? Convert.ToString(((JValue)value).Value, CultureInfo.InvariantCulture)
                    : value.ToString(Newtonsoft.Json.Formatting.None);
            }
            return values;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null)
            {
                return false;
            }
            active = fetched;
            fetched = null;
            File.WriteAllText(Stored, Newtonsoft.Json.JsonConvert.SerializeObject(active));
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            if (active == null && File.Exists(Stored))
            {
                active = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Stored));
            }
            if ((active == null || !active.TryGetValue(key, out value)) && !defaults.TryGetValue(key, out value))
            {
                value = "";
            }
            return new ConfigValue(value);
        }

        static string Stored => Path.Combine(UnityEngine.Application.persistentDataPath, "FirebaseRemoteConfig.json");

        // For the host and tests: forget defaults, fetched and active values.
        public static void Reset()
        {
            defaults = new Dictionary<string, string>();
            fetched = null;
            active = null;
        }

        static string Text(object value)
        {
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }
    }

    public struct ConfigValue
    {
        readonly string text;

        public ConfigValue(string text)
        {
            this.text = text;
        }

        public string StringValue { get { return text ?? ""; } }

        public long LongValue
        {
            get
            {
                double number;
                return double.TryParse(StringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                    ? (long)number : 0;
            }
        }

        public bool BooleanValue
        {
            get
            {
                string s = StringValue.Trim().ToLowerInvariant();
                // Only "true" and "1" count as true here; Firebase also accepts forms such as
                // "yes" and "on".
                return s == "true" || s == "1";
            }
        }
    }
}
