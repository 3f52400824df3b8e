// Stand-in for UnityEngine's JsonUtility (engine not available here), following Unity's field rules, over System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var t = obj.GetType();
            if (t.IsPrimitive || t.IsEnum || obj is string || ElementType(t) != null) return "{}";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, t, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => FromJson(json, typeof(T)) is T t ? t : default;
        public static object FromJson(string json, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var obj = New(type);
            using var doc = Parse(json);
            Fill(doc.RootElement, obj, type, 0);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json)) return;
            using var doc = Parse(json);
            Fill(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        static JsonDocument Parse(string json)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
            if (doc.RootElement.ValueKind != JsonValueKind.Object) { doc.Dispose(); throw new ArgumentException("JSON must represent an object type."); }
            return doc;
        }

        // ---- which fields and types are serialized ----

        static FieldInfo[] Fields(Type t) => fieldCache.GetOrAdd(t, type =>
        {
            var chain = new List<Type>();
            for (var b = type; b != null && b != typeof(object) && b != typeof(ValueType) && !(b.Namespace == "UnityEngine" && typeof(Object).IsAssignableFrom(b)); b = b.BaseType)
                chain.Insert(0, b);
            var list = new List<FieldInfo>();
            foreach (var c in chain)
                foreach (var f in c.GetFields(Declared))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Supported(f.FieldType, false))
                        list.Add(f);
            return list.ToArray();
        });

        static Type ElementType(Type t) =>
            t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Supported(Type t, bool inCollection)
        {
            if (t.IsPrimitive) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t == typeof(string) || t.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(t)) return false;   // engine object references: nothing written
            var e = ElementType(t);
            if (e != null) return !inCollection && ElementType(e) == null && Supported(e, true);
            if (t.IsArray || t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false; // DateTime, Dictionary, decimal, Nullable ...
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsComposite(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && ElementType(t) == null;

        static object New(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        // ---- writing ----

        static void WriteObject(Utf8JsonWriter w, object obj, Type t, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(t))
            {
                if (depth >= MaxDepth && IsComposite(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            if (t == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (t.IsEnum) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            switch (v)
            {
                case bool b: w.WriteBooleanValue(b); return;
                case float f: if (float.IsFinite(f)) w.WriteNumberValue(f); else w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture)); return;
                case double d: if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture)); return;
                case ulong u: w.WriteNumberValue(u); return;
                case char c: w.WriteNumberValue((int)c); return;
            }
            if (t.IsPrimitive) { w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture)); return; }
            var e = ElementType(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v is IEnumerable items)
                    foreach (var item in items)
                        if (depth < MaxDepth || !IsComposite(e)) WriteValue(w, e, item, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? New(t), t, depth + 1);
        }

        // ---- reading ----

        static void Fill(JsonElement e, object target, Type t, int depth)
        {
            foreach (var f in Fields(t))
            {
                if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty(f.Name, out var v))
                    f.SetValue(target, Read(f.FieldType, v, f.GetValue(target), depth));
                else if (depth < MaxDepth && IsComposite(f.FieldType) && !f.FieldType.IsValueType && f.GetValue(target) == null)
                {
                    var n = New(f.FieldType);
                    Fill(default, n, f.FieldType, depth + 1);
                    f.SetValue(target, n);
                }
            }
        }

        static object Read(Type t, JsonElement v, object existing, int depth)
        {
            var k = v.ValueKind;
            if (t == typeof(string)) return k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Number ? v.GetRawText() : existing;
            if (t == typeof(bool)) return k == JsonValueKind.True ? true : k == JsonValueKind.False ? false : k == JsonValueKind.Number ? v.GetDouble() != 0 : existing;
            if (t.IsEnum)
            {
                if (k == JsonValueKind.Number) return Enum.ToObject(t, v.TryGetInt64(out var l) ? l : (long)v.GetDouble());
                return k == JsonValueKind.String && Enum.TryParse(t, v.GetString(), true, out var r) ? r : existing;
            }
            if (t.IsPrimitive)
            {
                try
                {
                    if (t == typeof(char)) t = typeof(ushort);
                    object n = k == JsonValueKind.Number
                        ? (t == typeof(float) || t == typeof(double) ? v.GetDouble() : v.TryGetInt64(out var l) ? (object)l : v.TryGetUInt64(out var u) ? (object)u : Math.Truncate(v.GetDouble()))
                        : k == JsonValueKind.String ? double.Parse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture) : null;
                    if (n == null) return existing;
                    var r = Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
                    return existing is char ? (char)(ushort)r : r;
                }
                catch (Exception ex) when (ex is FormatException || ex is OverflowException) { return existing; }
            }
            var e = ElementType(t);
            if (e != null)
            {
                if (k != JsonValueKind.Array) return existing;
                var items = new List<object>();
                foreach (var item in v.EnumerateArray())
                    items.Add(Read(e, item, e.IsValueType ? Activator.CreateInstance(e) : e == typeof(string) ? "" : null, depth + 1));
                if (t.IsArray)
                {
                    var arr = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    return arr;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            var target = existing ?? New(t);
            Fill(k == JsonValueKind.Object ? v : default, target, t, depth + 1);
            return target;
        }
    }
}
