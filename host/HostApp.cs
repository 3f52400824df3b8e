// The host's command interpreter: boots the game through the registered scene setups and runs
// the typed commands (wait, tap, drag, key, screen, state). Tests drive the game through it too.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class HostApp
{
    public const string BootScene = "Loading";

    public static void Boot(string dataFolder)
    {
        EngineLoop.Reset();
        EngineLoop.SetDataFolder(dataFolder);
        Scenes.Register();
        EngineLoop.LoadFirstScene(BootScene);
        EngineLoop.Frame();
    }

    public static string Execute(string line)
    {
        string[] p = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return "";
        try
        {
            switch (p[0])
            {
                case "wait": EngineLoop.Run(Num(p[1])); return "";
                case "tap": return Tap(p[1], p.Skip(2).ToArray());
                case "drag": return Drag(p[1], Num(p[2]), Num(p[3]));
                case "key":
                    EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                    EngineLoop.Frame();
                    return "";
                case "screen": return Screen();
                case "state": return State();
                default: return "unknown command: " + p[0];
            }
        }
        catch (Exception e)
        {
            return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
        }
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static Type GameType(string name)
    {
        Type t = typeof(PlayerInfo).Assembly.GetType(name);
        if (t == null) throw new ArgumentException("no such type " + name);
        return t;
    }

    /// <summary>The component of that type on an active object (an inactive one when none is active).</summary>
    public static Component Find(string typeName)
    {
        Type t = GameType(typeName);
        Component best = null;
        foreach (var root in EngineLoop.SceneRoots)
            foreach (Component c in root.GetComponentsInChildren(t, true))
            {
                if (c.gameObject.activeInHierarchy) return c;
                if (best == null) best = c;
            }
        return best;
    }

    static string Tap(string target, string[] args)
    {
        int dot = target.LastIndexOf('.');
        Component c = Find(target.Substring(0, dot));
        if (c == null) return "no " + target.Substring(0, dot) + " in the scene";
        string name = target.Substring(dot + 1);
        MethodInfo m = null;
        for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
            m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
        if (m == null) return "no handler " + target + " taking " + args.Length + " argument(s)";
        var ps = m.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++) values[i] = Convert(args[i], ps[i].ParameterType);
        object result = m.Invoke(c, values);
        if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
        EngineLoop.Frame();
        return "";
    }

    static object Convert(string s, Type t)
    {
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(string)) return s;
        if (t == typeof(bool)) return bool.Parse(s);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>Touch on a pointer handler: press at its centre, drag by (x, y) of the pad's reach, hold for a frame.</summary>
    static string Drag(string typeName, float x, float y)
    {
        Component c = Find(typeName);
        if (c == null) return "no " + typeName + " in the scene";
        Vector2 centre = c.transform.position;
        Vector2 to = centre + new Vector2(x, y) * 100f;
        var down = new PointerEventData { pointerId = 0, position = centre };
        (c as IPointerDownHandler)?.OnPointerDown(down);
        var drag = new PointerEventData { pointerId = 0, position = to, delta = to - centre, dragging = true };
        (c as IDragHandler)?.OnDrag(drag);
        EngineLoop.Frame();
        if (x == 0 && y == 0) (c as IPointerUpHandler)?.OnPointerUp(drag);
        return "";
    }

    static string Path(Transform t)
    {
        string s = t.name;
        for (t = t.parent; t != null; t = t.parent) s = t.name + "/" + s;
        return s;
    }

    /// <summary>Visible texts of the scene, one per line with the object path.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var root in EngineLoop.SceneRoots)
            foreach (var text in root.GetComponentsInChildren<Text>())
                if (text.enabled && !string.IsNullOrEmpty(text.text))
                    sb.AppendLine(Path(text.transform) + ": " + text.text.Replace("\n", " / "));
        return sb.ToString().TrimEnd();
    }

    /// <summary>PlayerInfo.myData's fields and the inventory.</summary>
    public static string State()
    {
        var sb = new StringBuilder();
        sb.AppendLine("scene " + EngineLoop.ActiveSceneName);
        object data = PlayerInfo.Instance.myData;
        foreach (var f in data.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            object v = f.GetValue(data);
            if (v is IEnumerable list && !(v is string))
                v = "[" + string.Join(", ", list.Cast<object>()) + "]";
            sb.AppendLine(f.Name + " = " + v);
        }
        var inv = MyInventoryDataManager.Instance;
        if (inv != null && inv.myData != null)
        {
            foreach (var ship in inv.myData.myShipDataList)
                sb.AppendLine("ship " + ship.id + " " + ship.shipType);
            foreach (var sailor in inv.myData.mySailorDataList.Where(s => s.isHave))
                sb.AppendLine("sailor " + sailor.sailorType + " level " + sailor.level + " cards " + sailor.haveCount);
        }
        return sb.ToString().TrimEnd();
    }
}
