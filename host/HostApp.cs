// The host's command interpreter: boots the game through the registered scene setups and runs
// the typed commands (wait, tap, drag, wheel, pinch, key, screen, state). Tests drive the game through it too.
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

    /// <summary>Starts the game on that data folder from the boot scene (or another first scene).</summary>
    public static void Boot(string dataFolder, string firstScene = BootScene)
    {
        EngineLoop.Reset();
        EngineLoop.SetDataFolder(dataFolder);
        Scenes.Register();
        Scenes.FirstScene = firstScene == BootScene ? null : firstScene;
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
                case "drag": return Drag(p[1], Num(p[2]), Num(p[3]), p.Length > 4 && p[4] == "tap");
                case "key":
                    EngineLoop.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                    EngineLoop.Frame();
                    return "";
                case "wheel": return Wheel((int)Num(p[1]));
                case "pinch": return Pinch(Num(p[1]), Num(p[2]));
                case "type": return Type(p[1], string.Join(" ", p.Skip(2)));
                case "open": return Open(p[1]);
                case "close": return Close(p[1]);
                case "click": return Click(p[1], int.Parse(p[2]));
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

    /// <summary>A touch on the n-th shown object of a type in the 3D view (its screen point), e.g. `click FormationPos 3`.</summary>
    static string Click(string typeName, int n)
    {
        Type t = GameType(typeName);
        Component c = EngineLoop.SceneRoots.SelectMany(r => r.GetComponentsInChildren(t, true)).Where(x => x.gameObject.activeInHierarchy).ElementAtOrDefault(n);
        if (c == null) return "no " + typeName + " " + n + " in the view";
        Vector3 at = Camera.main.WorldToScreenPoint(c.transform.position);
        EngineLoop.SetMouse(at, true);
        EngineLoop.Frame();
        EngineLoop.SetMouse(at, false);
        EngineLoop.Frame();
        return "";
    }

    static Type GameType(string name)
    {
        Type t = typeof(PlayerInfo).Assembly.GetType(name);
        if (t == null) throw new ArgumentException("no such type " + name);
        return t;
    }

    /// <summary>The component of that type on an active object (an inactive one when none is active);
    /// `Type#N` is the N-th (from 0) active one in scene order, e.g. `UI_WorldMapIsland#2`.</summary>
    public static Component Find(string typeName)
    {
        int hash = typeName.IndexOf('#'), n = hash < 0 ? 0 : int.Parse(typeName.Substring(hash + 1));
        Type t = GameType(hash < 0 ? typeName : typeName.Substring(0, hash));
        Component best = null;
        foreach (var root in EngineLoop.SceneRoots)
            foreach (Component c in root.GetComponentsInChildren(t, true))
            {
                if (c.gameObject.activeInHierarchy && n-- == 0) return c;
                if (best == null && hash < 0) best = c;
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

    /// <summary>Text typed into an input field of a component, e.g. `type WorldChanger.cubeInputField 2`.</summary>
    static string Type(string target, string text)
    {
        int dot = target.LastIndexOf('.');
        Component c = Find(target.Substring(0, dot));
        if (c == null) return "no " + target.Substring(0, dot) + " in the scene";
        ((InputField)SceneKit.Get(c, target.Substring(dot + 1))).text = text;
        return "";
    }

    /// <summary>A button whose click switches a panel on (GameObject.SetActive(true)), e.g. `open UI_Store`.</summary>
    static string Open(string typeName)
    {
        Component c = Find(typeName);
        if (c == null) return "no " + typeName + " in the scene";
        c.gameObject.SetActive(true);
        EngineLoop.Frame();
        return "";
    }

    /// <summary>
    /// The close button of a popup, e.g. `close UI_Store`: the script's own parameterless Close or
    /// ClosePopup (the handler only its button calls) when it has one; when that handler starts no
    /// closing animation of its own (the store's only restores the game speed), the popup's
    /// PopupAction.Close runs too, or without one the panel is switched off.
    /// </summary>
    static string Close(string typeName)
    {
        Component c = Find(typeName);
        if (c == null) return "no " + typeName + " in the scene";
        MethodInfo own = c.GetType().GetMethod("Close", System.Type.EmptyTypes) ?? c.GetType().GetMethod("ClosePopup", System.Type.EmptyTypes);
        var before = DG.Tweening.DOTween.PlayingTweens();
        own?.Invoke(c, null);
        bool closing = DG.Tweening.DOTween.PlayingTweens().Except(before).Any();
        if (!closing && c.GetComponent<PopupAction>() != null) c.GetComponent<PopupAction>().Close();
        else if (!closing) c.gameObject.SetActive(false);
        EngineLoop.Run(0.5f);
        return "";
    }

    static object Convert(string s, Type t)
    {
        // A sailor picked in the crew list, named by its ESailor value.
        if (t == typeof(MySailorInventory)) return MyInventoryDataManager.Instance.mySailorDataDic[(ESailor)Enum.Parse(typeof(ESailor), s, true)];
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(string)) return s;
        if (t == typeof(bool)) return bool.Parse(s);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A finger on a pointer handler: it lands at the handler's centre (a TouchPad is hidden under the
    /// TouchPanel, which shows it under the finger), moves by (x, y) of the pad's reach the next frame
    /// and stays down; (0, 0) lifts it. With "tap" it presses at that point and lifts a frame later.
    /// A hidden handler gets no touch.
    /// </summary>
    static string Drag(string typeName, float x, float y, bool tap = false)
    {
        Component c = Find(typeName);
        if (c is TouchPad) c = Find("TouchPanel") ?? c;
        if (c == null) return "no " + typeName + " in the scene";
        if (!c.gameObject.activeInHierarchy) return typeName + " is hidden: no touch reaches it";
        // The pad's reach: 350 of the canvas's 1242 reference units across, scaled to the screen.
        Vector2 centre = c.transform.position;
        Vector2 to = centre + new Vector2(x, y) * (UnityEngine.Screen.width * 350f / 1242f);
        var down = new PointerEventData { pointerId = 0, position = tap ? to : centre };
        (c as IPointerDownHandler)?.OnPointerDown(down);
        EngineLoop.Frame();
        var drag = new PointerEventData { pointerId = 0, position = to, delta = to - centre, dragging = !tap };
        if (!tap)
        {
            (c as IDragHandler)?.OnDrag(drag);
            EngineLoop.Frame();
        }
        if (tap || x == 0 && y == 0) (c as IPointerUpHandler)?.OnPointerUp(drag);
        return "";
    }

    /// <summary>The mouse wheel turned that many notches (forward positive), one a frame.</summary>
    static string Wheel(int notches)
    {
        for (int i = 0; i < Math.Abs(notches); i++)
        {
            EngineLoop.SetScroll(Math.Sign(notches));
            EngineLoop.Frame();
        }
        return "";
    }

    /// <summary>Two fingers at the screen's centre: the second lands `from` pixels right of the first,
    /// moves to `to` pixels the next frame, and both lift.</summary>
    static string Pinch(float from, float to)
    {
        Vector2 c = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        EngineLoop.SetTouches(new Touch { fingerId = 0, position = c, phase = TouchPhase.Stationary },
            new Touch { fingerId = 1, position = c + new Vector2(from, 0), phase = TouchPhase.Began });
        EngineLoop.Frame();
        EngineLoop.SetTouches(new Touch { fingerId = 0, position = c, phase = TouchPhase.Stationary },
            new Touch { fingerId = 1, position = c + new Vector2(to, 0), phase = TouchPhase.Moved });
        EngineLoop.Frame();
        EngineLoop.SetTouches();
        EngineLoop.Frame();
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
