// Stand-in for UnityEngine's PlayerPrefs (engine not available here): one JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        // Drops the memory copy; the next access reads the file again.
        internal static void Reload() => store = null;

        static Dictionary<string, object> Store
        {
            get
            {
                if (store != null) return store;
                store = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return store;
                try
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (var sec in doc.RootElement.EnumerateObject())
                        foreach (var p in sec.Value.EnumerateObject())
                            store[p.Name] = sec.Name switch { "ints" => p.Value.GetInt32(), "floats" => p.Value.GetSingle(), _ => (object)p.Value.GetString() };
                }
                catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
                return store;
            }
        }

        /// <summary>
        /// Every set, every DeleteKey that removes a key and every DeleteAll rewrite the whole file
        /// at once, whereas Unity keeps such changes in memory and writes them on Save or when the
        /// application quits.
        /// </summary>
        static void Set(string key, object value) { Store[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => Store.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
        public static void DeleteAll() { Store.Clear(); Save(); }

        public static void Save()
        {
            var s = Store;
            Directory.CreateDirectory(Application.persistentDataPath);
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var (name, type) in new[] { ("ints", typeof(int)), ("floats", typeof(float)), ("strings", typeof(string)) })
                {
                    w.WriteStartObject(name);
                    foreach (var kv in s)
                    {
                        if (kv.Value.GetType() != type) continue;
                        if (kv.Value is int i) w.WriteNumber(kv.Key, i);
                        else if (kv.Value is float f) { if (float.IsFinite(f)) w.WriteNumber(kv.Key, f); }
                        else w.WriteString(kv.Key, (string)kv.Value);
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }
    }
}
