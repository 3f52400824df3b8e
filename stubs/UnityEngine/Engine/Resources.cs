// Stands in for UnityEngine.Resources: sheets and data from files under <Application.dataPath>/Resources, prefabs the host registered, blank art.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void ResetAll() { cache.Clear(); prefabs.Clear(); }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            var type = systemTypeInstance ?? typeof(Object);
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                // GameObjects and components come only from prefabs registered in the prefabs
                // table, never from files. Unity loads the prefab asset stored at that Resources
                // path.
                if (!prefabs.TryGetValue(path, out var p) || p == null) return null;
                return type == typeof(GameObject) ? p : p.GetComponent(type);
            }
            string key = type.FullName + "|" + path;
            if (cache.TryGetValue(key, out var hit) && hit != null) return hit;
            var o = Make(path, type);
            // Text is read afresh each time, so a file just written (a saved map) is what the next load gets.
            if (o != null) { o.name = Path.GetFileName(path); if (!(o is TextAsset)) cache[key] = o; }
            return o;
        }

        // The Resources folder under Application.dataPath, where the game's editor tools write; when
        // that is moved elsewhere (a test's), the build's copy answers what it lacks.
        static string Full(string path)
        {
            string own = Path.Combine(Application.dataPath, "Resources", path);
            return AnyFile(own) != null ? own : Path.Combine(Application.BuildFolder, "Resources", path);
        }

        static Object Make(string path, Type type)
        {
            string f = Full(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                if (File.Exists(f + ".json"))
                {
                    var so = ScriptableObject.Create(type);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(f + ".json"), so);
                    so.Wake();
                    return so;
                }
                if (File.Exists(f + ".csv")) { var so = Sheet(type, File.ReadAllText(f + ".csv")); so.Wake(); return so; }
                return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                // A path with no file behind it can still return a registered prefab when the
                // requested type is plain Object.
                if (type == typeof(Object) && prefabs.TryGetValue(path, out var p) && p != null) return p;
                var file = File.Exists(f + ".json") ? f + ".json" : File.Exists(f + ".txt") ? f + ".txt" : AnyFile(f);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file));
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            // Any other concrete Object type gets a new blank instance even when nothing exists at
            // the path, whereas Unity's Resources.Load returns null when no asset is found.
            try { return (Object)Activator.CreateInstance(type, true); } catch (MissingMethodException) { return null; }
        }

        static string AnyFile(string f)
        {
            var dir = Path.GetDirectoryName(f);
            if (!Directory.Exists(dir)) return null;
            foreach (var x in Directory.GetFiles(dir, Path.GetFileName(f) + ".*"))
                if (!x.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) return x;
            return null;
        }

        // A sheet export: the first CSV line names fields of the element type of the asset's single array field.
        static ScriptableObject Sheet(Type type, string csv)
        {
            var so = ScriptableObject.Create(type);
            FieldInfo arr = null;
            for (var k = type; k != null && k != typeof(ScriptableObject) && arr == null; k = k.BaseType)
                foreach (var f in k.GetFields(All | BindingFlags.DeclaredOnly))
                    if (f.FieldType.IsArray || (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))) { arr = f; break; }
            if (arr == null) return so;
            var et = arr.FieldType.IsArray ? arr.FieldType.GetElementType() : arr.FieldType.GetGenericArguments()[0];
            var rows = ParseCsv(csv);
            if (rows.Count == 0) return so;
            var head = rows[0];
            var setters = new Action<object, string>[head.Count];
            for (int i = 0; i < head.Count; i++) setters[i] = Setter(et, head[i].Trim());
            var items = new List<object>();
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                if (row.TrueForAll(string.IsNullOrWhiteSpace)) continue;
                var e = Activator.CreateInstance(et, true);
                for (int i = 0; i < head.Count && i < row.Count; i++) setters[i]?.Invoke(e, row[i]);
                items.Add(e);
            }
            if (arr.FieldType.IsArray)
            {
                var a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                arr.SetValue(so, a);
            }
            else { var l = (IList)Activator.CreateInstance(arr.FieldType); foreach (var x in items) l.Add(x); arr.SetValue(so, l); }
            return so;
        }

        static Action<object, string> Setter(Type t, string name)
        {
            for (var k = t; k != null && k != typeof(object); k = k.BaseType)
            {
                foreach (var f in k.GetFields(All | BindingFlags.DeclaredOnly))
                    if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) && !f.IsInitOnly)
                        return (o, s) => { if (Convert(s, f.FieldType, out var v)) f.SetValue(o, v); };
                foreach (var p in k.GetProperties(All | BindingFlags.DeclaredOnly))
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.CanWrite && p.GetIndexParameters().Length == 0)
                        return (o, s) => { if (Convert(s, p.PropertyType, out var v)) p.SetValue(o, v); };
            }
            return null;
        }

        static bool Convert(string s, Type t, out object v)
        {
            var inv = CultureInfo.InvariantCulture; s = s?.Trim() ?? ""; v = null;
            if (t == typeof(string)) { v = s; return true; }
            if (s.Length == 0) return false;
            if (t.IsEnum)
            {
                if (long.TryParse(s, NumberStyles.Integer, inv, out var n)) { v = Enum.ToObject(t, n); return true; }
                if (Enum.TryParse(t, s, true, out v)) return true;
                return false;
            }
            if (t == typeof(bool))
            {
                if (bool.TryParse(s, out var b)) { v = b; return true; }
                if (double.TryParse(s, NumberStyles.Float, inv, out var bd)) { v = bd != 0; return true; }
                return false;
            }
            if (!double.TryParse(s, NumberStyles.Float, inv, out var d)) return false;
            if (t == typeof(int)) v = (int)Math.Round(d);
            else if (t == typeof(long)) v = long.TryParse(s, NumberStyles.Integer, inv, out var l) ? l : (long)Math.Round(d);
            else if (t == typeof(float)) v = (float)d;
            else if (t == typeof(double)) v = d;
            else if (t == typeof(short)) v = (short)Math.Round(d);
            else if (t == typeof(byte)) v = (byte)Math.Round(d);
            else return false;
            return true;
        }

        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>(); var sb = new StringBuilder();
            bool quoted = false, any = false;
            int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"') { if (i + 1 < text.Length && text[i + 1] == '"') { sb.Append('"'); i++; } else quoted = false; }
                    else sb.Append(c);
                    continue;
                }
                if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { row.Add(sb.ToString()); sb.Clear(); any = true; }
                else if (c == '\r') { }
                else if (c == '\n') { row.Add(sb.ToString()); sb.Clear(); rows.Add(row); row = new List<string>(); any = false; }
                else { sb.Append(c); any = true; }
            }
            if (any || sb.Length > 0) { row.Add(sb.ToString()); rows.Add(row); }
            return rows;
        }
    }
}
