// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the frame loop.
// Plain: it runs the game's scripts as Unity's Play mode does and draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed, keep;

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<object, object>();
        var copy = Copy((GameObject)original, null, map);
        foreach (var c in map.Values.OfType<Component>())
            for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(c, Remap(f.GetValue(c), map));
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        Engine.Wake(copy);
        return copy;
    }

    static GameObject Copy(GameObject o, Transform parent, Dictionary<object, object> map)
    {
        var g = new GameObject(parent == null ? o.name + "(Clone)" : o.name) { tag = o.tag, active = o.active };
        map[o] = g;
        map[o.transform] = g.transform;
        g.transform.parent = parent;
        g.transform.localPosition = o.transform.localPosition;
        g.transform.localRotation = o.transform.localRotation;
        foreach (var c in o.components.Skip(1))
        {
            // Copies every field, private and unserialized ones too, unlike Unity, which copies
            // only serialized fields.
            var k = (Component)c.MemberwiseClone();
            g.components.Add(k);
            map[c] = k;
        }
        foreach (Transform child in o.transform)
            Copy(child.gameObject, g.transform, map);
        return g;
    }

    static object Remap(object v, Dictionary<object, object> map)
    {
        if (v is Array a)
        {
            var b = (Array)a.Clone();
            for (int i = 0; i < b.Length; i++)
                b.SetValue(Remap(b.GetValue(i), map), i);
            return b;
        }
        return v != null && map.TryGetValue(v, out var m) ? m : v;
    }

    /// <summary>
    /// Acts at once, unlike Unity, which destroys at the end of the frame; a component passed alone
    /// is only flagged here, not taken off its object as Unity does.
    /// </summary>
    public static void Destroy(Object o)
    {
        if (o is GameObject g)
        {
            foreach (Transform child in g.transform)
                Destroy(child.gameObject);
            GameObject.scene.Remove(g);
            g.components.ForEach(c => c.destroyed = true);
        }
        o.destroyed = true;
    }

    public static void DontDestroyOnLoad(Object o) => o.keep = true;
}

public class GameObject : Object
{
    public static List<GameObject> scene = new();
    internal List<Component> components = new();
    internal bool active = true;
    public string tag = "Untagged";
    public Transform transform;

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        transform = AddComponent<Transform>();
        scene.Add(this);
    }

    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// No OnEnable or OnDisable is sent, unlike Unity, which sends them when an object is switched
    /// on or off.
    /// </summary>
    public void SetActive(bool value)
    {
        if (value && !active)
        {
            active = true;
            Engine.Wake(this);
            GetComponent<Animation>()?.Play();
        }
        active = value;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    /// <summary>
    /// Awake waits for the next frame or activation, unlike Unity, which calls it within
    /// AddComponent on an active object.
    /// </summary>
    public Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public bool CompareTag(string t) => tag == t;
    public static GameObject[] FindGameObjectsWithTag(string t) => scene.Where(g => g.activeInHierarchy && g.tag == t).ToArray();

    public void SendMessage(string method, object arg = null)
    {
        foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            Engine.Send(b, method, arg);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public static void print(object message) => Console.WriteLine(message);
    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            Engine.routines.Add((this, routine));
    }
}

public class Transform : Component, IEnumerable
{
    Transform up;
    internal List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent
    {
        get => up;
        set
        {
            up?.children.Remove(this);
            up = value;
            value?.children.Add(this);
        }
    }

    public Transform root => up == null ? this : up.root;
    public int childCount => children.Count;
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    public Vector3 position
    {
        // There is no scale: a child's offset is only turned by its parent, unlike Unity, whose
        // Transform also scales it.
        get => up == null ? localPosition : up.position + up.rotation * localPosition;
        set => localPosition = up == null ? value : up.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => up == null ? localRotation : up.rotation * localRotation;
        set => localRotation = up == null ? value : up.rotation.Inverse() * value;
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    public Vector3 InverseTransformPoint(Vector3 point) => rotation.Inverse() * (point - position);
}

// The player loop: the host calls Frame() once per 0.02 s frame, and Load() to build a scene.
public static class Engine
{
    public static Action<string> build;
    internal static string load;
    internal static List<(MonoBehaviour b, string method, float at)> invokes = new();
    internal static List<(MonoBehaviour b, IEnumerator e)> routines = new();
    static Dictionary<(Type, string), MethodInfo> methods = new();

    public static void Load(string sceneName)
    {
        foreach (var g in GameObject.scene.Where(g => !g.transform.root.gameObject.keep).ToList())
            Object.Destroy(g);
        build(sceneName);
    }

    public static GameObject Prefab(GameObject g)
    {
        GameObject.scene.Remove(g);
        foreach (Transform child in g.transform)
            Prefab(child.gameObject);
        return g;
    }

    internal static void Wake(GameObject g)
    {
        if (!g.activeInHierarchy)
            return;
        foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
        {
            b.awoken = true;
            Send(b, "Awake");
        }
        foreach (Transform child in g.transform)
            Wake(child.gameObject);
    }

    internal static void Send(MonoBehaviour b, string method, object arg = null)
    {
        var t = b.GetType();
        if (!methods.TryGetValue((t, method), out var m))
            methods[(t, method)] = m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        try
        {
            m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException);
        }
    }

    public static IEnumerable<T> All<T>() => GameObject.scene.ToList().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

    static void Each(string method)
    {
        foreach (var b in All<MonoBehaviour>().ToList())
            if (b.enabled && b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                Send(b, method);
    }

    public static void Frame()
    {
        var next = load;
        load = null;
        if (next != null)
            Load(next);
        GameObject.scene.Where(g => g.transform.parent == null).ToList().ForEach(Wake);
        foreach (var b in All<MonoBehaviour>().Where(b => b.enabled && !b.started).ToList())
        {
            b.started = true;
            Send(b, "Start");
        }
        if (Time.timeScale > 0)
        {
            Each("FixedUpdate");
            Physics.Step();
        }
        Each("Update");
        foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
        {
            invokes.Remove(i);
            if (!i.b.destroyed)
                Send(i.b, i.method);
        }
        foreach (var r in routines.ToList())
        {
            try
            {
                if (r.b.destroyed || !r.b.gameObject.activeInHierarchy || !(r.e.Current is YieldInstruction y && y.keepWaiting) && !r.e.MoveNext())
                    routines.Remove(r);
            }
            catch (Exception e)
            {
                routines.Remove(r);
                Console.WriteLine(e);
            }
        }
        Each("LateUpdate");
        // Sent every frame, unlike Unity, which calls OnDrawGizmos only when drawing the editor's
        // Scene view.
        Each("OnDrawGizmos");
        foreach (var a in All<Animation>().ToList())
            a.Step();
        Time.time += Time.deltaTime;
        Time.unscaledTime += 0.02f;
    }
}
