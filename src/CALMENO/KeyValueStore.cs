/*
 * Keeps a process-wide string-to-string map behind static methods. Every public call first runs
 * EnsureInstance, which lazily creates the single private instance, so no setup call is needed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALMENO
{
    public class KeyValueStore 
    {
        private static KeyValueStore _instance;
        Dictionary<string, string> _keyValues;

        /// <summary>
        /// ensures that there is an instance, call before calling a static method
        /// </summary>
        static void EnsureInstance() {

            if (_instance == null)
            {
                _instance = new KeyValueStore();
            }
        }

        private KeyValueStore ()
        {
            _keyValues = new Dictionary<string, string>();
        }

        public static void Clear()
        {
            EnsureInstance();
            _instance._keyValues.Clear();
        }
        public static bool HasKey(string key)
        {
            EnsureInstance();
            return _instance._keyValues.ContainsKey(key);
        }

        public static string GetValue(string key, string defaultValue = "")
        {
            EnsureInstance();
            string resultValue;
            if (_instance._keyValues.TryGetValue(key, out resultValue))
                return resultValue;

            // Missing keys yield defaultValue, which is an empty string when the caller omits it.
            return defaultValue;
        }

        public static void SetValue(string key, string value)
        {
            EnsureInstance();
            // Indexer assignment overwrites an existing key instead of throwing, so repeated sets
            // keep only the last value.
            _instance._keyValues[key] = value;
        }

    }
}
