// Stand-in for the Unity engine's PlayerPrefs: typed values kept as JSON in the file named by PLAYERPREFS (default playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value is an int, a float or a string; the file stores it as {"key": {"t": "int", "v": 3}}.
        static Dictionary<string, object> _values;
        static string _file;

        static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                string name = Environment.GetEnvironmentVariable("PLAYERPREFS");
                _file = Path.GetFullPath(string.IsNullOrEmpty(name) ? "playerprefs.json" : name);
                _values = new Dictionary<string, object>();
                if (!File.Exists(_file)) return _values;
                try
                {
                    foreach (JProperty p in JObject.Parse(File.ReadAllText(_file)).Properties())
                    {
                        JToken v = p.Value["v"];
                        switch ((string)p.Value["t"])
                        {
                            case "int": _values[p.Name] = (int)v; break;
                            case "float": _values[p.Name] = (float)v; break;
                            case "string": _values[p.Name] = (string)v; break;
                        }
                    }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + _file + ": " + e.Message); }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>Writes the values to the file (the engine also calls this on quit). Does nothing if nothing was loaded.</summary>
        public static void Save()
        {
            if (_values == null) return;
            var root = new JObject();
            foreach (KeyValuePair<string, object> kv in _values)
                root[kv.Key] = new JObject { ["t"] = kv.Value is int ? "int" : kv.Value is float ? "float" : "string", ["v"] = JToken.FromObject(kv.Value) };
            string dir = Path.GetDirectoryName(_file);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(_file, root.ToString());
        }

        /// <summary>Host/test only: drops the loaded values; the next access reads the file named by PLAYERPREFS again.</summary>
        public static void Reload() => _values = null;
    }
}
