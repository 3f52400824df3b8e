// Stand-in for Stan's Assets iOS Native iCloud key-value store (SA.iOS.Foundation), kept in persistentDataPath/icloud.json.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SA.iOS.Foundation
{
    public class ISN_NSKeyValueObject
    {
        public ISN_NSKeyValueObject(string key, string value) { Key = key; StringValue = value; }
        public string Key { get; private set; }
        public string StringValue { get; private set; }
        public int IntValue { get { int.TryParse(StringValue, out var v); return v; } }
        public bool BoolValue { get { return StringValue == "1" || string.Equals(StringValue, "true", System.StringComparison.OrdinalIgnoreCase); } }
    }

    public static class ISN_NSUbiquitousKeyValueStore
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "icloud.json"); } }

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, string>();
            try { return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>(); }
            catch (JsonException) { return new Dictionary<string, string>(); }
        }

        static void Set(string key, string value)
        {
            var all = Read();
            all[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(all));
        }

        public static void SetString(string key, string val) { Set(key, val); }
        public static void SetInt(string key, int val) { Set(key, val.ToString()); }
        public static void SetBool(string key, bool val) { Set(key, val ? "1" : "0"); }
        /// <summary>
        /// Always true here; the real call reports whether the values reached disk.
        /// </summary>
        public static bool Synchronize() { return true; }

        public static ISN_NSKeyValueObject KeyValueStoreObjectForKey(string key)
        {
            return Read().TryGetValue(key, out var v) ? new ISN_NSKeyValueObject(key, v) : null;
        }
    }
}
