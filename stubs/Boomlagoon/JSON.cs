// Stand-in for Boomlagoon JSON: JSONObject/JSONValue/JSONArray, parsing handed to System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public enum JSONValueType { String, Number, Object, Array, Boolean, Null }

    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        public JSONValue(JSONValueType type) { Type = type; }
        public JSONValue(string str) { Type = JSONValueType.String; Str = str; }
        public JSONValue(double number) { Type = JSONValueType.Number; Number = number; }
        public JSONValue(JSONObject obj) { Type = obj == null ? JSONValueType.Null : JSONValueType.Object; Obj = obj; }
        public JSONValue(JSONArray array) { Type = JSONValueType.Array; Array = array; }
        public JSONValue(bool boolean) { Type = JSONValueType.Boolean; Boolean = boolean; }

        internal static JSONValue From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return new JSONValue(e.GetString());
                case JsonValueKind.Number: return new JSONValue(e.GetDouble());
                case JsonValueKind.True: return new JSONValue(true);
                case JsonValueKind.False: return new JSONValue(false);
                case JsonValueKind.Object: return new JSONValue(JSONObject.From(e));
                case JsonValueKind.Array:
                    var a = new JSONArray();
                    foreach (var x in e.EnumerateArray()) a.Add(From(x));
                    return new JSONValue(a);
                default: return new JSONValue(JSONValueType.Null);
            }
        }

        public override string ToString()
        {
            switch (Type)
            {
                case JSONValueType.String: return JsonSerializer.Serialize(Str);
                case JSONValueType.Number: return Number.ToString(CultureInfo.InvariantCulture);
                case JSONValueType.Object: return Obj.ToString();
                case JSONValueType.Array: return Array.ToString();
                case JSONValueType.Boolean: return Boolean ? "true" : "false";
                default: return "null";
            }
        }
    }

    public class JSONArray
    {
        readonly List<JSONValue> values = new List<JSONValue>();
        public void Add(JSONValue value) => values.Add(value);
        public JSONValue this[int index] { get => values[index]; set => values[index] = value; }
        public int Length => values.Count;
        public override string ToString() => "[" + string.Join(",", values.Select(v => v?.ToString() ?? "null")) + "]";
    }

    public class JSONObject
    {
        readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        /// <summary>
        /// Empty, malformed or non-object text gives null here with nothing logged; Boomlagoon's
        /// own parser also returns null but logs an error saying what it expected and where.
        /// </summary>
        public static JSONObject Parse(string jsonString)
        {
            if (string.IsNullOrEmpty(jsonString)) return null;
            try
            {
                using (var doc = JsonDocument.Parse(jsonString))
                    return doc.RootElement.ValueKind == JsonValueKind.Object ? From(doc.RootElement) : null;
            }
            catch (JsonException) { return null; }
        }

        internal static JSONObject From(JsonElement e)
        {
            var o = new JSONObject();
            foreach (var p in e.EnumerateObject()) o.values[p.Name] = JSONValue.From(p.Value);
            return o;
        }

        public JSONValue this[string key] { get => GetValue(key); set => values[key] = value; }
        public bool ContainsKey(string key) => values.ContainsKey(key);
        public JSONValue GetValue(string key) => values.TryGetValue(key, out var v) ? v : null;
        /// <summary>
        /// A missing key gives string.Empty here, and NaN or false in the two getters below,
        /// without a log; Boomlagoon returns the same defaults but also logs an error through its
        /// JSONLogger.
        /// </summary>
        public string GetString(string key) => GetValue(key) is JSONValue v && v.Type == JSONValueType.String ? v.Str : string.Empty;
        public double GetNumber(string key) => GetValue(key) is JSONValue v && v.Type == JSONValueType.Number ? v.Number : double.NaN;
        public bool GetBoolean(string key) => GetValue(key) is JSONValue v && v.Type == JSONValueType.Boolean && v.Boolean;
        public JSONObject GetObject(string key) => GetValue(key)?.Obj;
        public JSONArray GetArray(string key) => GetValue(key)?.Array;

        public override string ToString()
        {
            var sb = new StringBuilder("{");
            foreach (var kv in values)
            {
                if (sb.Length > 1) sb.Append(',');
                sb.Append(JsonSerializer.Serialize(kv.Key)).Append(':').Append(kv.Value?.ToString() ?? "null");
            }
            return sb.Append('}').ToString();
        }
    }
}
