// Stand-in for the Unity engine (UnityEngine), with only the members that the game, the example and
// the tests call, and the host's call that runs a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine;

public static class Host
{
    public static float Time;
    private static readonly List<Func<float, bool>> Jobs = new List<Func<float, bool>>();

    internal static void Run(Func<float, bool> job) => Jobs.Add(job);

    // True while anything still runs.
    public static bool Frame(float deltaTime)
    {
        Time += deltaTime;
        foreach (Func<float, bool> job in Jobs.ToArray().Where(job => !job(deltaTime)))
        {
            Jobs.Remove(job);
        }

        return Jobs.Count > 0;
    }

    public static void Reset()
    {
        Object.Live.ForEach(o => o.Destroyed = true);
        Object.Live.Clear();
        Jobs.Clear();
        Time = 0;
    }
}

public class Object
{
    internal static readonly List<Object> Live = new List<Object>();
    internal bool Destroyed;
    public string name;

    public Object() => Live.Add(this);

    private static bool Dead(Object obj) => obj is null || obj.Destroyed;

    public static implicit operator bool(Object obj) => !Dead(obj);
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || Dead(a) && Dead(b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    /// <summary>
    /// Includes objects on inactive GameObjects, in creation order, unlike Unity, which skips
    /// inactive ones by default.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Object => Live.OfType<T>().ToArray();

    public static void DestroyImmediate(Object obj)
    {
        if (obj is GameObject go)
        {
            go.Parent?.Children.Remove(go);
            foreach (GameObject child in go.Children.ToArray())
            {
                DestroyImmediate(child);
            }

            go.Components.ForEach(c => DestroyImmediate(c));
        }

        obj.Destroyed = true;
        Live.Remove(obj);
    }

    // Public fields (all of a transform's) copied, references into the clone remapped, private ones fresh.
    public static T Instantiate<T>(T original) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        Clone(Owner(original), null, map);
        foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component))
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            foreach (FieldInfo field in pair.Key.GetType().GetFields(pair.Key is Transform ? flags | BindingFlags.NonPublic : flags))
            {
                field.SetValue(pair.Value, Map(field.GetValue(pair.Key), map));
            }
        }

        return (T)map[original];
    }

    /// <summary>
    /// The rotation is ignored, unlike Unity, which applies it.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        T clone = Instantiate(original);
        Owner(clone).transform.position = position;
        return clone;
    }

    private static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

    private static void Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
    {
        var go = new GameObject(source.name);
        go.SetActive(source.activeSelf);
        go.transform.SetParent(parent);
        map[source] = go;
        foreach (Component c in source.Components)
        {
            map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType()));
        }

        foreach (GameObject child in source.Children)
        {
            Clone(child, go.transform, map);
        }
    }

    private static object Map(object value, Dictionary<Object, Object> map)
    {
        if (value is Object obj && map.TryGetValue(obj, out Object clone))
        {
            return clone;
        }

        if (!(value is IList list))
        {
            return value is UnityEventBase unityEvent ? unityEvent.Copy() : value;
        }

        var copy = (IList)Activator.CreateInstance(value.GetType());
        foreach (object item in list)
        {
            copy.Add(Map(item, map));
        }

        return copy;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> Components = new List<Component>();
    internal readonly List<GameObject> Children = new List<GameObject>();
    internal GameObject Parent;

    public GameObject(string name)
    {
        this.name = name;
        Attach(new Transform());
    }

    public Transform transform => (Transform)Components[0];
    public bool activeSelf { get; private set; } = true;

    /// <summary>
    /// Only sets the flag, with no OnEnable or OnDisable call, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

    public T GetComponentInParent<T>()
    {
        T found = GetComponent<T>();
        return found != null || Parent == null ? found : Parent.GetComponentInParent<T>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = (T)Attach(new T());
        // Runs only a non-public Awake declared on T, at once even on an inactive object, and
        // never OnEnable or Start, unlike Unity.
        typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(component, null);
        return component;
    }

    internal Component Attach(Component component)
    {
        component.gameObject = this;
        Components.RemoveAll(c => c is Transform && component is Transform);
        Components.Insert(component is Transform ? 0 : Components.Count, component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    // To the first yield now, then a step a frame.
    public void StartCoroutine(IEnumerator routine)
    {
        float wait = 0;
        Func<float, bool> step = dt =>
        {
            if ((wait -= dt) > 0)
            {
                return true;
            }

            // A coroutine stops only when its object is destroyed, not when the object is
            // deactivated as in Unity.
            if (!this || !routine.MoveNext())
            {
                return false;
            }

            // Any other yielded value waits one frame, whereas Unity waits for a yielded
            // AsyncOperation to finish.
            wait = routine.Current is WaitForSeconds seconds ? seconds.Seconds : 0;
            return true;
        };

        if (step(0))
        {
            Host.Run(step);
        }
    }
}

public sealed class WaitForSeconds
{
    internal readonly float Seconds;

    public WaitForSeconds(float seconds) => Seconds = seconds;
}

public class HideInInspector : Attribute
{
}

public class Transform : Component
{
    public Vector3 localScale = Vector3.one;

    public virtual Vector3 localPosition { get; set; }

    public Transform parent
    {
        get => gameObject.Parent?.transform;
        set => SetParent(value);
    }

    public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition);
        set
        {
            Vector3 offset = parent == null ? value : value - parent.position;
            Vector3 scale = parent == null ? Vector3.one : parent.lossyScale;
            localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
        }
    }

    public int childCount => gameObject.Children.Count;

    public Transform GetChild(int index) => gameObject.Children[index].transform;

    // Keeps the world position.
    public void SetParent(Transform newParent)
    {
        Vector3 world = position;
        gameObject.Parent?.Children.Remove(gameObject);
        gameObject.Parent = newParent?.gameObject;
        gameObject.Parent?.Children.Add(gameObject);
        // Only the world position is kept and localScale stays as it was, whereas Unity also
        // adjusts localScale to keep the world scale.
        position = world;
    }
}

// The pivot is the centre.
public sealed class RectTransform : Transform
{
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
    public Vector2 anchoredPosition;
    public Vector2 sizeDelta = new Vector2(100, 100);

    private Rect ParentRect => parent is RectTransform rectParent ? rectParent.rect : new Rect();
    private Vector2 AnchorPoint => ParentRect.min + Vector2.Scale(ParentRect.size, (anchorMin + anchorMax) * 0.5f);

    public Rect rect
    {
        get
        {
            Vector2 size = Vector2.Scale(ParentRect.size, anchorMax - anchorMin) + sizeDelta;
            return new Rect(-size * 0.5f, size);
        }
    }

    public override Vector3 localPosition
    {
        get => AnchorPoint + anchoredPosition;
        // z is dropped: set keeps x and y, and get gives z 0, unlike Unity, which keeps z.
        set => anchoredPosition = (Vector2)value - AnchorPoint;
    }

    public Vector2 offsetMin
    {
        get => anchoredPosition - sizeDelta * 0.5f;
        set
        {
            Vector2 max = offsetMax;
            sizeDelta = max - value;
            anchoredPosition = (max + value) * 0.5f;
        }
    }

    public Vector2 offsetMax
    {
        get => anchoredPosition + sizeDelta * 0.5f;
        set
        {
            Vector2 min = offsetMin;
            sizeDelta = value - min;
            anchoredPosition = (min + value) * 0.5f;
        }
    }
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 up => new Vector2(0, 1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y);

    public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static bool operator ==(Vector2 a, Vector2 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 back => new Vector3(0, 0, -1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
}

public struct Quaternion
{
    public static Quaternion identity => new Quaternion();
}

public struct Rect
{
    public Vector2 min, size;

    public Rect(float x, float y, float width, float height) : this(new Vector2(x, y), new Vector2(width, height))
    {
    }

    public Rect(Vector2 position, Vector2 size) => (min, this.size) = (position, size);

    public float width => size.x;
    public float height => size.y;
}

public struct Bounds
{
    public Vector3 size;
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
}

public class Texture2D : Object
{
    public int width, height;

    public Texture2D(int width, int height) => (this.width, this.height) = (width, height);
}

public class Sprite : Object
{
    public Rect rect { get; private set; }

    /// <summary>
    /// Keeps only the rect and ignores the texture and pivot, unlike Unity.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
}

public class SpriteRenderer : Component
{
    public Sprite sprite;

    // At 100 pixels a unit.
    public Bounds bounds => new Bounds { size = Vector3.Scale(transform.lossyScale, sprite.rect.size * 0.01f) };
}

public class Camera : Behaviour
{
    public float orthographicSize = 5;

    /// <summary>
    /// Takes the first Camera of all, whatever its tag or state, unlike Unity, which looks for an
    /// enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main => FindObjectOfType<Camera>();

    public Vector3 ScreenToWorldPoint(Vector3 point)
    {
        // Always maps as an orthographic camera with no rotation, whereas a new Unity camera is
        // perspective.
        float unit = 2 * orthographicSize / Screen.height;
        Vector3 eye = transform.position;
        return new Vector3(eye.x + (point.x - Screen.width * 0.5f) * unit, eye.y + (point.y - Screen.height * 0.5f) * unit, eye.z + point.z);
    }
}

public class Canvas : Behaviour
{
}

// Nothing is drawn, so nothing is animated.
public class Animator : Behaviour
{
    public void SetTrigger(string name)
    {
    }

    public void ResetTrigger(string name)
    {
    }
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    /// <summary>
    /// isPlaying stays true until the object is gone, whereas in Unity a non-looping system stops
    /// after its duration.
    /// </summary>
    public void Play() => isPlaying = true;
}

public static class Input
{
    public static Vector3 mousePosition;
    public static bool multiTouchEnabled;
}

public static class Screen
{
    /// <summary>
    /// A fixed 1024x768, unlike Unity, which reports the actual display.
    /// </summary>
    public static int width = 1024, height = 768;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine("[Debug] " + message);
    public static void LogError(object message) => Console.WriteLine("[Error] " + message);
}

public static class JsonUtility
{
    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
}

public class TextAsset : Object
{
    public string text;
}

/// <summary>
/// Load reads a .json file into a TextAsset whatever T is, and a missing file throws, unlike Unity,
/// which gives null.
/// </summary>
public static class Resources
{
    // From Resources/*.json beside the program.
    public static T Load<T>(string path) where T : Object =>
        (T)(Object)new TextAsset { text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json")) };
}
