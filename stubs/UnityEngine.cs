// Stand-in for the Unity engine, which can't be had here: only the members that the game's scripts call,
// under Unity's names and signatures, and EngineHost, the engine's own part that no script calls (the
// player loop: Start, Update, trigger messages). Nothing is drawn: there is no renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1E-05f ? this * (1f / magnitude) : new Vector2();

        public void Normalize()
        {
            this = normalized;
        }

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp(t, 0f, 1f);

        // Unsigned degrees between the two; 0 when either is (almost) zero.
        public static float Angle(Vector2 from, Vector2 to)
        {
            float length = from.magnitude * to.magnitude;
            return length < 1E-15f ? 0f : MathF.Acos(Mathf.Clamp(Dot(from, to) / length, -1f, 1f)) * 180f / Mathf.PI;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    // Keeps the rotation as Euler angles in degrees.
    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
        public static Quaternion EulerRotation(Vector3 euler) => Euler(euler * (180f / Mathf.PI));
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92f, 0.016f, 1f);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Rad2Deg = 57.29578f;

        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Tan(float f) => MathF.Tan(f);
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Abs(float f) => MathF.Abs(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // Both ends included.
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
        // max excluded.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Input
    {
        internal static bool down;
        internal static bool up;

        public static Vector3 mousePosition { get; internal set; }
        // True in the one frame that follows the press or the release.
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        /// <summary>
        /// Only button 0 can ever report down or up here, unlike Unity, where buttons 1 and 2 are
        /// the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
    }

    public class Camera
    {
        public static Camera main { get; } = new Camera();

        // Screen points are world points here.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public static class Application
    {
        public static void Quit() => EngineHost.quit = true;
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only null counts as false here, unlike Unity, where a destroyed object also converts to
        /// false.
        /// </summary>
        public static implicit operator bool(Object o) => o != null;

        // Copies a GameObject with its children and components into the scene; references inside the copied
        // hierarchy point at the copies.
        public static T Instantiate<T>(T original) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            // Only a GameObject can be passed here, since any other Object fails this cast, unlike
            // Unity, where instantiating a component copies its whole GameObject and returns the
            // copied component.
            var source = (GameObject)(Object)original;
            Copy(source, null, copies).transform.localPosition = source.transform.position;
            foreach (Object copy in copies.Values)
            {
                for (Type type = copy.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object value && copies.TryGetValue(value, out Object other))
                        {
                            field.SetValue(copy, other);
                        }
                    }
                }
            }
            return (T)copies[original];
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = (GameObject)original.MemberwiseClone();
            copies[original] = copy;
            copy.components = new List<Component>();
            foreach (Component component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                copy.components.Add(clone);
                copies[component] = clone;
            }
            copy.transform.children = new List<Transform>();
            copy.transform.parentTransform = parent;
            parent?.children.Add(copy.transform);
            EngineHost.objects.Add(copy);
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, copy.transform, copies);
            }
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            EngineHost.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here, unlike Unity, which also sends OnEnable or OnDisable to the
        /// object's scripts.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // This object first, then its children, depth first.
        public T GetComponentInChildren<T>()
        {
            // Inactive objects are searched too here, unlike Unity, whose GetComponentInChildren
            // by default returns a component only from an active GameObject.
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found == null)
                {
                    found = child.GetComponentInChildren<T>();
                }
            }
            return found;
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        /// <summary>
        /// A plain field here that the parent's rotation never touches, unlike Unity, where
        /// rotation is the world rotation combined from all parents.
        /// </summary>
        public Quaternion rotation;
        internal List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        // The parent's rotation and scale don't carry down: a child's world position is its parent's plus its own.
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        // Setting it keeps the world position.
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
    }

    // A blank placeholder: no art here.
    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Animator : Component
    {
        /// <summary>
        /// Only logs the state name here, where Unity switches the Animator to that state.
        /// </summary>
        public void Play(string stateName) => Debug.Log("Animator: " + stateName + " on " + gameObject.name);
    }

    // A circle around its object's position, scaled by its transforms' x scale.
    public class Collider2D : Component
    {
        public float radius = 0.5f;

        internal float WorldRadius()
        {
            float worldRadius = radius;
            for (Transform t = transform; t != null; t = t.parent)
            {
                worldRadius *= Mathf.Abs(t.localScale.x);
            }
            return worldRadius;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host swaps the scene at the end of the frame.
        public static void LoadScene(string sceneName) => EngineHost.sceneToLoad = sceneName;
    }
}

// The engine's part: the scene's objects, the mouse, and the player loop that runs one frame a call.
public static class EngineHost
{
    public static readonly List<GameObject> objects = new List<GameObject>();
    public static string sceneToLoad;
    public static bool quit;

    static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    // Empties the scene, for a new one.
    public static void Clear()
    {
        objects.Clear();
        started.Clear();
        touching.Clear();
        sceneToLoad = null;
    }

    public static void Press(Vector2 point)
    {
        Input.mousePosition = point;
        Input.down = true;
    }

    public static void Release(Vector2 point)
    {
        Input.mousePosition = point;
        Input.up = true;
    }

    // Start on each script not yet started, then Update on each, of the objects active in the hierarchy;
    // then OnTriggerEnter2D to both objects of each pair of their colliders that begin to overlap. What
    // the frame's scripts create joins the next frame.
    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        List<MonoBehaviour> scripts = Live<MonoBehaviour>();
        List<Collider2D> colliders = Live<Collider2D>();
        foreach (MonoBehaviour script in scripts)
        {
            if (started.Add(script))
            {
                Send(script, "Start");
            }
        }
        foreach (MonoBehaviour script in scripts)
        {
            Send(script, "Update");
        }

        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                // No Rigidbody2D is needed for two colliders to trigger here, unlike Unity, which
                // sends OnTriggerEnter2D only when one of them has a Rigidbody2D; and only Enter
                // is sent, never Stay or Exit.
                if (a.gameObject != b.gameObject && Vector2.Distance(a.transform.position, b.transform.position) < a.WorldRadius() + b.WorldRadius())
                {
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        Touch(a.gameObject, b);
                        Touch(b.gameObject, a);
                    }
                }
            }
        }
        touching = now;
        Input.down = Input.up = false;
    }

    static List<T> Live<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

    static void Touch(GameObject target, Collider2D other)
    {
        foreach (MonoBehaviour script in target.components.OfType<MonoBehaviour>())
        {
            Send(script, "OnTriggerEnter2D", other);
        }
    }

    static void Send(MonoBehaviour script, string message, params object[] args)
    {
        script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}
