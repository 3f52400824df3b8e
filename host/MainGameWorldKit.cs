// MainGame setup, part: World — helpers for the world prefabs, and two host components that stand in
// for what art and scene hierarchy gave in the editor (animation events; a manager riding along with
// the player ship).
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Stands in for the animation events of the clips (the clips are art, not here). On the object of an
/// Animator, calls each listed method by SendMessage, as an animation event does, when the state's
/// normalized time passes the given point (every loop of a looping state, as in Unity).
/// An entry reads "State at Method" or "State:IntParam=Value at Method".
/// </summary>
public class HostAnimEvents : MonoBehaviour
{
    public List<string> events = new List<string>();

    struct Entry { public string state, param, method; public int value; public float at; }
    Entry[] entries;
    Animator anim;
    string lastState;
    float lastTime;

    void Awake()
    {
        anim = GetComponent<Animator>();
        entries = new Entry[events.Count];
        for (int i = 0; i < events.Count; i++)
        {
            var parts = events[i].Split(' ');
            var e = new Entry { state = parts[0], at = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture), method = parts[2] };
            int colon = e.state.IndexOf(':');
            if (colon > 0)
            {
                var cond = e.state.Substring(colon + 1).Split('=');
                e.state = e.state.Substring(0, colon);
                e.param = cond[0];
                e.value = int.Parse(cond[1]);
            }
            entries[i] = e;
        }
    }

    void LateUpdate()
    {
        if (anim == null || !anim.enabled) return;
        var info = anim.GetCurrentAnimatorStateInfo(0);
        string state = anim.currentState;
        float now = info.normalizedTime;
        // A new state, or the same one entered again, starts just before 0 so an event at 0 fires.
        float before = state == lastState && now >= lastTime ? lastTime : -0.0001f;
        lastState = state;
        lastTime = now;
        foreach (var e in entries)
        {
            if (e.state != state || (e.param != null && anim.GetInteger(e.param) != e.value)) continue;
            if (Math.Floor(now - e.at) > Math.Floor(before - e.at)) gameObject.SendMessage(e.method);
        }
    }
}

/// <summary>
/// Keeps this object on the player ship (the EnvironmentManager sends its scenery in around it). In the
/// editor scene it rode on the camera rig; as a child there it would wake before GameManager.
/// </summary>
public class HostFollowPlayer : MonoBehaviour
{
    void LateUpdate()
    {
        var game = GameManager.Instance;
        if (game != null && game.playerShip != null) transform.position = game.playerShip.transform.position;
    }
}

/// <summary>Small builders the world prefabs share.</summary>
static class WorldKit
{
    public const int EnemyLayer = 9, EnemyShot = 11, IslandLayer = 13;

    public static GameObject Prefab(string name, int layer = 0)
    {
        var p = EngineLoop.NewPrefab(name);
        p.layer = layer;
        return p;
    }

    /// <summary>A child with a blank mesh: the art of the object.</summary>
    public static Transform Model(GameObject parent, string name = "Model")
    {
        return Child<MeshRenderer>(parent, name).transform;
    }

    public static GameObject At(GameObject go, float x, float y, float z, float yaw = 0, float pitch = 0)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        go.transform.localRotation = Quaternion.Euler(pitch, yaw, 0);
        return go;
    }

    public static SphereCollider Sphere(GameObject go, float radius, bool trigger)
    {
        var c = go.AddComponent<SphereCollider>();
        c.radius = radius;
        c.isTrigger = trigger;
        return c;
    }

    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger, Vector3 center = default)
    {
        var c = go.AddComponent<BoxCollider>();
        c.size = size;
        c.center = center;
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>A ground marker (sprite), on or off.</summary>
    public static GameObject Warn(GameObject parent, string name, bool active = false)
    {
        var go = Child(parent, name, active);
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    public static GameObject WarnPrefab(string name)
    {
        var p = Prefab(name);
        Child<SpriteRenderer>(p, "Sprite");
        return p;
    }

    public static ParticleSystem Particles(GameObject parent, string name, bool active = true)
    {
        var ps = Child(parent, name, active).AddComponent<ParticleSystem>();
        ps.playOnAwake = false;
        return ps;
    }

    /// <summary>A one-off effect that removes itself.</summary>
    public static GameObject Effect(string name, float life)
    {
        var p = Prefab(name);
        p.AddComponent<ParticleSystem>().loop = false;
        p.AddComponent<AutoDestroy>().duration = life;
        return p;
    }

    /// <summary>A hit volume on the enemy shot layer (meets player ships only): a trigger with Hit.</summary>
    public static T HitZone<T>(GameObject parent, string name, float radius, bool active) where T : Component
    {
        var go = Child(parent, name, active);
        go.layer = EnemyShot;
        Sphere(go, radius, true);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// An Animator of clipLength seconds whose listed states go back to Idle after one play, triggers
    /// mapped as given ("Die>Dead"), and its clips' events (see HostAnimEvents).
    /// </summary>
    public static Animator Anim(GameObject go, float clipLength, string exits, string maps, params string[] events)
    {
        var anim = go.AddComponent<Animator>();
        anim.clipLength = clipLength;
        foreach (var s in exits.Split(',', StringSplitOptions.RemoveEmptyEntries)) anim.SetExit(s, "Idle");
        foreach (var m in maps.Split(',', StringSplitOptions.RemoveEmptyEntries))
            anim.MapTrigger(m.Split('>')[0], m.Split('>')[1]);
        if (events.Length > 0) go.AddComponent<HostAnimEvents>().events = new List<string>(events);
        return anim;
    }

    /// <summary>
    /// A lobbed shell (Barrel): without a gas it damages through its own Hit (the boss cannon's
    /// shells); with one, through the gas it leaves where it lands (the turtle's seeds).
    /// </summary>
    public static GameObject BarrelPrefab(string name, GameObject gas = null)
    {
        var p = Prefab(name, EnemyShot);
        p.AddComponent<Rigidbody>().useGravity = false;
        Sphere(p, 1.5f, true);
        if (gas == null) p.AddComponent<Hit>();
        var barrel = p.AddComponent<Barrel>();
        Set(barrel, "modelTrans", Model(p));
        Set(barrel, "gasSmokeParticleSrc", gas);
        return p;
    }

    /// <summary>A cloud on the enemy shot layer that hurts whoever stays inside, then goes.</summary>
    public static GameObject GasPrefab(string name, float radius, float life)
    {
        var p = Prefab(name, EnemyShot);
        Sphere(p, radius, true);
        p.AddComponent<HitContinuous>();
        p.AddComponent<AutoDestroy>().duration = life;
        Child<ParticleSystem>(p, "Smoke");
        return p;
    }

    public static AnimationCurve Linear()
    {
        return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    }
}
