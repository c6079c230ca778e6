// Stand-in for the Unity engine's core API (UnityEngine, UnityEngine.Events): game objects and
// components, transforms, script messages, coroutines, 2D trigger physics, math, PlayerPrefs,
// Resources and the small static services the scripts call. Not the engine; a plain runtime that
// lets the scripts run. EngineLoop is the stand-in's frame driver (see the shared contract).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine
{
    // ---------------------------------------------------------------- attributes and enums

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public enum Space { World = 0, Self = 1 }
    /// <summary>
    /// Only a few of Unity's key codes are declared here; for those keys the values match the
    /// engine's.
    /// </summary>
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    // ---------------------------------------------------------------- math

    public struct Vector2 : IEquatable<Vector2>
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public void Normalize() => this = normalized;

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 ClampMagnitude(Vector2 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;

        public static float Angle(Vector2 from, Vector2 to)
        {
            float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1, 1)) * Mathf.Rad2Deg;
        }

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            Vector2 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public bool Equals(Vector2 other) => x.Equals(other.x) && y.Equals(other.y);
        public override bool Equals(object other) => other is Vector2 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public Vector3(float x, float y) : this(x, y, 0)
        {
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 back => new Vector3(0, 0, -1);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1e-5f ? this / m : zero;
            }
        }

        public void Normalize() => this = normalized;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;

        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1, 1)) * Mathf.Rad2Deg;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object other) => other is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion : IEquatable<Quaternion>
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            axis = axis.normalized;
            double h = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(h);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }

        // Unity's order: rotate about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);
        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Inverse(Quaternion q)
        {
            float n = Dot(q, q);
            return n == 0 ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x);
                float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1, 1));
                float ey, ez;
                if (Math.Abs(m12) < 0.99999f)
                {
                    ey = (float)Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                    ez = (float)Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                }
                else
                {
                    ez = 0;
                    ey = (float)Math.Atan2(-2 * (x * z - w * y), 1 - 2 * (y * y + z * z));
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
            set => this = Euler(value);
        }

        static float Wrap(float a) => a < 0 ? a + 360f : (a >= 360f ? a - 360f : a);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }

    public struct Color : IEquatable<Color>
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public Color(float r, float g, float b) : this(r, g, b, 1)
        {
        }

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color cyan => new Color(0, 1, 1, 1);
        public static Color magenta => new Color(1, 0, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static Color grey => gray;

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
        public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);

        // Approximate, as the engine compares colours: the squared 4D difference is tiny.
        public static bool operator ==(Color x, Color y)
        {
            Color d = x - y;
            return d.r * d.r + d.g * d.g + d.b * d.b + d.a * d.a < 1e-10f;
        }

        public static bool operator !=(Color x, Color y) => !(x == y);

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Infinity = float.PositiveInfinity;
        public const float NegativeInfinity = float.NegativeInfinity;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0 ? 1f : -1f;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : (v > max ? max : v);
        public static int Clamp(int v, int min, int max) => v < min ? min : (v > max ? max : v);
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);

        // Both ends included, as the engine's float range is.
        public static float value => (float)(rng.Next(0, 16777217) / 16777216.0);
        public static float Range(float min, float max) => min + (max - min) * value;
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : (min == max ? min : rng.Next(max + 1, min + 1));

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }
    }

    // ---------------------------------------------------------------- objects

    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string m_Name = "";

        public virtual string name { get => m_Name; set => m_Name = value; }

        /// <summary>
        /// Unity gives each object a unique instance ID. Here the ID is the runtime's identity hash
        /// code, which stays the same for one object but is not guaranteed unique, so two live
        /// objects can share an ID.
        /// </summary>
        public int GetInstanceID() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override int GetHashCode() => GetInstanceID();
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        // The engine's fake null: a destroyed object compares equal to null.
        public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if ((object)a == null)
                return b.destroyed;
            if ((object)b == null)
                return a.destroyed;
            return false;
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.Clone(original, null, 0, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, 1, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object => (T)EngineLoop.Clone(original, parent, instantiateInWorldSpace ? 0 : 1, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineLoop.Clone(original, null, 2, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, 2, position, rotation);

        /// <summary>
        /// Destruction happens at once here: OnDisable and OnDestroy are sent inside this call, and
        /// the object compares equal to null right after it. Unity defers Destroy until the end of
        /// the current frame's update loop, so there the object still compares non-null until then.
        /// DestroyImmediate below is the same call.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj)
                EngineLoop.DestroyObject(obj);
        }

        public static void DestroyImmediate(Object obj) => Destroy(obj);

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineLoop.objects.ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (go is T g)
                    found.Add(g);
                foreach (Component c in go.components)
                    if (c is T t)
                        found.Add(t);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        /// <summary>
        /// Any string can be stored, and CompareTag is a plain string comparison. Unity rejects a
        /// tag that is not defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Transform(), null)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        internal GameObject(string name, Transform transform, Transform parent)
        {
            this.name = name;
            transform.m_GameObject = this;
            transform.serial = ++EngineLoop.serial;
            components.Add(transform);
            m_Transform = transform;
            transform.m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(transform);
            else
                EngineLoop.roots.Add(this);
            EngineLoop.objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                    return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed)
                return;
            m_ActiveSelf = value;
            EngineLoop.SyncTree(this);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
                return m_Transform;
            if (type == typeof(RectTransform) || EngineLoop.IsUIType(type))
                EngineLoop.ConvertToRect(this);
            if (type == typeof(RectTransform))
                return m_Transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            EngineLoop.FillEmpty(c);
            if (c is MonoBehaviour b && !EngineLoop.loading && activeInHierarchy)
                EngineLoop.Activate(b);
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            c.serial = ++EngineLoop.serial;
            components.Add(c);
            EngineLoop.Register(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t)
                    return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        /// <summary>
        /// Unity returns a component only when it is found on an active object, so it finds nothing
        /// on an inactive object unless includeInactive is true. Here the object asked, and any
        /// child whose own activeSelf is true, is still searched.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, true);
            return found.Count > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found, false);
            return found.ToArray();
        }

        // Depth-first, self before children. The object asked is always searched; a child that is itself
        // inactive (activeSelf false) is skipped with its subtree unless asked for.
        static bool Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
        {
            foreach (Component c in go.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                    if (firstOnly)
                        return true;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
                if ((includeInactive || child.m_GameObject.m_ActiveSelf) && Collect(child.m_GameObject, includeInactive, found, firstOnly))
                    return true;
            return false;
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy)
                    continue;
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        [NonSerialized] internal int serial;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.m_Transform;

        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        public bool CompareTag(string tag) => m_GameObject.tag == tag;
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }

        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }

        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position { get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }

        public Quaternion rotation { get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = Vector3.Scale(m_LocalScale, point);
            if (!Unrotated(m_LocalRotation))
                p = m_LocalRotation * p;
            p += m_LocalPosition;
            return m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (m_Parent != null)
                point = m_Parent.InverseTransformPoint(point);
            Vector3 p = point - m_LocalPosition;
            if (!Unrotated(m_LocalRotation))
                p = Quaternion.Inverse(m_LocalRotation) * p;
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static bool Unrotated(Quaternion q) => q.x == 0 && q.y == 0 && q.z == 0;

        public Transform parent { get => m_Parent; set => SetParent(value, true); }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if ((object)parent != null && parent.destroyed)
                parent = null;
            if (parent == m_Parent)
                return;
            for (Transform t = parent; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    Debug.LogError("SetParent: a transform cannot become its own descendant");
                    return;
                }
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (m_Parent != null)
                m_Parent.m_Children.Remove(this);
            else
                EngineLoop.roots.Remove(m_GameObject);
            m_Parent = parent;
            if (parent != null)
                parent.m_Children.Add(this);
            else
                EngineLoop.roots.Add(m_GameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            EngineLoop.SyncTree(m_GameObject);
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public int GetSiblingIndex() => m_Parent != null ? m_Parent.m_Children.IndexOf(this) : EngineLoop.roots.IndexOf(m_GameObject);

        public void SetSiblingIndex(int index)
        {
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Mathf.Clamp(index, 0, m_Parent.m_Children.Count), this);
            }
            else
            {
                EngineLoop.roots.Remove(m_GameObject);
                EngineLoop.roots.Insert(Mathf.Clamp(index, 0, EngineLoop.roots.Count), m_GameObject);
            }
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        // Direct children by name; a path "a/b" walks down.
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        // Anchors are treated as one point, so the anchored position is the local x/y.
        public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 max = offsetMax;
                sizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(sizeDelta, pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 min = offsetMin;
                sizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(sizeDelta, pivot);
            }
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour b)
                    EngineLoop.EnabledChanged(b);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !destroyed && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enableSent, startQueued;
        [NonSerialized] internal List<Coroutine> coroutines;
        [NonSerialized] internal object messages;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineLoop.StartCoroutine(this, routine);

        public void StopCoroutine(IEnumerator routine)
        {
            if (coroutines == null || routine == null)
                return;
            foreach (Coroutine c in coroutines.ToArray())
                if (c.root == routine)
                    EngineLoop.Finish(c);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                EngineLoop.Finish(routine);
        }

        public void StopAllCoroutines() => EngineLoop.StopCoroutines(this);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int wait;             // EngineLoop.WaitFrame / WaitSeconds / WaitEndOfFrame / WaitRoutine
        internal float resumeAt;
        internal Coroutine waitFor;
        internal int lastFrame = -1;
    }

    // ---------------------------------------------------------------- components with state only

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineLoop.cameras)
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        // Nothing is drawn, so nothing is ever seen by a camera.
        public bool isVisible => false;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = { Vector3.zero, Vector3.forward };

        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// isPlaying starts false, and Play and Stop only flip it. No particles exist, and time is
        /// never advanced by this stub. Unity's particle system plays on awake by default and
        /// advances its playback time while playing.
        /// </summary>
        bool m_Playing;
        public float time;
        public Color startColor = Color.white;
        public bool enableEmission = true;

        public bool isPlaying => m_Playing;

        public void Play()
        {
            m_Playing = true;
        }

        public void Stop()
        {
            m_Playing = false;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1;
        [NonSerialized] internal Vector2 force;

        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }

        // Applied in the next physics step.
        public void AddForce(Vector2 force)
        {
            this.force += force;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    // ---------------------------------------------------------------- assets

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        readonly int m_Width, m_Height;
        Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public override int width => m_Width;
        public override int height => m_Height;

        // Allocated on first use: a blank screen-sized texture costs nothing until read.
        Color[] Pixels => m_Pixels ??= new Color[m_Width * m_Height];

        /// <summary>
        /// Coordinates out of range are always clamped to the nearest edge pixel. Unity clamps or
        /// repeats them according to the texture's wrap mode, which defaults to repeat.
        /// </summary>
        public Color GetPixel(int x, int y) => Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
                Pixels[y * m_Width + x] = color;
        }

        public Color[] GetPixels() => (Color[])Pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    block[j * blockWidth + i] = GetPixel(x + i, y + j);
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }

        /// <summary>
        /// Empty here, because the pixels live only in this array and there is no GPU copy to
        /// update. In Unity, Apply uploads the changed pixels.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        /// <summary>
        /// pixelsPerUnit is ignored here. Unity uses it to size the sprite in world units.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot);
    }

    public class TextAsset : Object
    {
        readonly string m_Text;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public string text => m_Text;
        /// <summary>
        /// The text is re-encoded as UTF-8, so a file that is not valid UTF-8 text does not come
        /// back byte for byte. Unity's TextAsset.bytes returns the raw file contents.
        /// </summary>
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
        public override string ToString() => m_Text;
    }

    // ---------------------------------------------------------------- static services

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        /// <summary>
        /// These are settable and hold fixed defaults rather than values read from the device. In
        /// Unity they are read-only and report the running platform and the actual network state.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool hasQuit;

        /// <summary>
        /// Only logs and raises hasQuit, which makes EngineLoop.Run stop before its next Step; the
        /// process keeps running. A Unity player shuts down instead.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit()");
            hasQuit = true;
        }

        /// <summary>
        /// Only prints the URL and opens nothing. Unity hands the URL to the system's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size of 1080 by 1920, whatever the window. Unity reports the actual
        /// screen or window size in pixels.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// The texture has the screen's size, but its pixels are blank because nothing is rendered.
        /// Unity's capture holds the pixels of the rendered frame.
        /// </summary>
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height) { name = "Screenshot" };
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// The same test as GetKeyDown, because a press from PressKey lasts for one Step only. In
        /// Unity, GetKey stays true for every frame the key is held, and GetKeyDown is true only on
        /// the first.
        /// </summary>
        public static bool GetKey(KeyCode key) => down.Contains(key);

        // Stand-in: the key counts as pressed down during the next Step only.
        public static void PressKey(KeyCode key) => pending.Add(key);

        internal static void BeginFrame()
        {
            down.Clear();
            down.UnionWith(pending);
            pending.Clear();
        }

        internal static void EndFrame() => down.Clear();

        internal static void Clear()
        {
            pending.Clear();
            down.Clear();
        }
    }

    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };
        static string path;
        static Store store;

        // Setting it (re)loads from that file; a missing file means no saved keys.
        public static string FilePath
        {
            get => path ??= DefaultPath();
            set
            {
                path = value;
                store = null;
            }
        }

        static string DefaultPath()
        {
            string env = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            if (!string.IsNullOrEmpty(env))
                return env;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arena-game", "PlayerPrefs.json");
        }

        static Store Data
        {
            get
            {
                if (store != null)
                    return store;
                store = new Store();
                try
                {
                    if (File.Exists(FilePath))
                        store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) ?? new Store();
                }
                catch (Exception e)
                {
                    Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
                }
                store.ints ??= new Dictionary<string, int>();
                store.floats ??= new Dictionary<string, float>();
                store.strings ??= new Dictionary<string, string>();
                return store;
            }
        }

        public static void Save()
        {
            string file = FilePath;
            string dir = Path.GetDirectoryName(Path.GetFullPath(file));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            File.WriteAllText(file, JsonSerializer.Serialize(Data, options));
        }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            Data.ints[key] = value;
            // Every Set call, and DeleteKey and DeleteAll too, rewrites the whole file at once.
            // Unity keeps changes in memory and writes them on Save or when the application quits.
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            Data.floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            Data.strings[key] = value ?? "";
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string root;

        public static string RootPath
        {
            get => root ??= Path.Combine(AppContext.BaseDirectory, "Resources");
            set
            {
                root = value;
                cache.Clear();
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));

        // TextAsset from <path>.txt; Sprite or Texture2D from <path>.png; null when absent.
        public static Object Load(string path, Type type)
        {
            bool wantsText = type.IsAssignableFrom(typeof(TextAsset));
            bool wantsSprite = type == typeof(Sprite);
            bool wantsTexture = type.IsAssignableFrom(typeof(Texture2D));
            if (wantsText && Cached("txt:" + path, out Object text))
                return text;
            if (wantsSprite)
            {
                if (cache.TryGetValue("sprite:" + path, out Object sprite) && sprite)
                    return sprite;
                Texture2D tex = Load(path, typeof(Texture2D)) as Texture2D;
                return tex == null ? null : cache["sprite:" + path] = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (wantsTexture && Cached("png:" + path, out Object texture))
                return texture;
            return null;
        }

        static bool Cached(string key, out Object asset)
        {
            if (cache.TryGetValue(key, out asset) && asset)
                return true;
            asset = null;
            string rel = key.Substring(key.IndexOf(':') + 1);
            string file = Path.Combine(RootPath, rel + (key.StartsWith("txt:") ? ".txt" : ".png"));
            if (!File.Exists(file))
                return false;
            if (key.StartsWith("txt:"))
            {
                asset = new TextAsset(File.ReadAllText(file));
            }
            else
            {
                // Width and height are the first two big-endian ints of the IHDR chunk.
                byte[] b = File.ReadAllBytes(file);
                if (b.Length < 24)
                    return false;
                int w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                int h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                // Only the size is read from the PNG header; the pixel data is not decoded, so
                // every pixel of the texture stays at the default colour. Unity loads the actual
                // image.
                asset = new Texture2D(w, h);
            }
            asset.name = Path.GetFileName(rel);
            cache[key] = asset;
            return true;
        }

        internal static void Clear() => cache.Clear();
    }

    // ---------------------------------------------------------------- the frame driver

    public static class EngineLoop
    {
        internal static bool loading;
        internal static int serial;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        static List<MonoBehaviour> pendingStarts = new List<MonoBehaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        internal const int WaitFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitRoutine = 3;

        // Stand-in only: how many exceptions scripts threw inside engine-sent messages and
        // coroutines (the engine logs them and goes on).
        public static int ExceptionCount { get; private set; }

        public static void BeginLoad() => loading = true;

        public static void EndLoad(params Component[] first)
        {
            loading = false;
            List<MonoBehaviour> order = new List<MonoBehaviour>();
            HashSet<MonoBehaviour> seen = new HashSet<MonoBehaviour>();
            foreach (Component c in first ?? new Component[0])
                if (c is MonoBehaviour b && seen.Add(b))
                    order.Add(b);
            foreach (MonoBehaviour b in behaviours)
                if (seen.Add(b))
                    order.Add(b);
            foreach (MonoBehaviour b in order)
                if (!b.destroyed && b.m_GameObject.activeInHierarchy)
                    Activate(b);
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time.time += dt;
            Input.BeginFrame();
            RunStarts();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Info(b).has[Update] && b.isActiveAndEnabled)
                    Send(b, Update);
            RunCoroutines(false);
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && Info(b).has[LateUpdate] && b.isActiveAndEnabled)
                    Send(b, LateUpdate);
            RunCoroutines(true);
            // Physics runs once per Step, after LateUpdate and the coroutines, using the frame's
            // own dt. Unity steps 2D physics on its fixed timestep before Update, which can mean
            // several steps or none in one frame.
            Physics2DStep(dt);
            Input.EndFrame();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (double passed = 0; passed < seconds - dt * 1e-3 && !Application.hasQuit; passed += dt)
                Step(dt);
        }

        public static void Reset()
        {
            loading = false;
            foreach (GameObject go in roots.ToArray())
                if (!go.destroyed)
                    DestroyGameObject(go);
            roots.Clear();
            objects.Clear();
            behaviours.Clear();
            colliders.Clear();
            bodies.Clear();
            cameras.Clear();
            pendingStarts.Clear();
            running.Clear();
            previousPairs.Clear();
            Resources.Clear();
            Input.Clear();
            Time.time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Application.hasQuit = false;
        }

        // ------------------------------------------------------------ messages

        const int Awake = 0, OnEnable = 1, OnDisable = 2, Start = 3, Update = 4, LateUpdate = 5, OnDestroy = 6, OnTriggerEnter2D = 7, OnTriggerStay2D = 8;
        static readonly string[] messageNames = { "Awake", "OnEnable", "OnDisable", "Start", "Update", "LateUpdate", "OnDestroy", "OnTriggerEnter2D", "OnTriggerStay2D" };

        sealed class MessageInfo
        {
            public readonly MethodInfo[] methods = new MethodInfo[messageNames.Length];
            public readonly bool[] has = new bool[messageNames.Length];
            public readonly bool[] takesArg = new bool[messageNames.Length];
        }

        static readonly Dictionary<Type, MessageInfo> messageCache = new Dictionary<Type, MessageInfo>();

        // The most derived declaration wins; private methods of base classes count too.
        static MessageInfo Info(MonoBehaviour b) => (MessageInfo)(b.messages ??= InfoFor(b.GetType()));

        static MessageInfo InfoFor(Type type)
        {
            if (messageCache.TryGetValue(type, out MessageInfo info))
                return info;
            info = new MessageInfo();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int i = Array.IndexOf(messageNames, m.Name);
                    if (i < 0 || info.methods[i] != null || m.IsGenericMethodDefinition)
                        continue;
                    ParameterInfo[] ps = m.GetParameters();
                    bool arg = ps.Length == 1 && i >= OnTriggerEnter2D && ps[0].ParameterType.IsAssignableFrom(typeof(Collider2D));
                    if (ps.Length == 0 || arg)
                    {
                        info.methods[i] = m;
                        info.has[i] = true;
                        info.takesArg[i] = arg;
                    }
                }
            }
            messageCache[type] = info;
            return info;
        }

        static void Send(MonoBehaviour b, int message, object arg = null)
        {
            MessageInfo info = Info(b);
            MethodInfo m = info.methods[message];
            if (m == null)
                return;
            try
            {
                object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, info.takesArg[message] ? new[] { arg } : null, null);
                if (result is IEnumerator routine && message == Start)
                    b.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                LogScriptException(e, b.GetType().Name + "." + messageNames[message]);
            }
        }

        static void LogScriptException(Exception e, string where)
        {
            ExceptionCount++;
            Console.Error.WriteLine("Exception in " + where + ": " + e);
        }

        internal static void Activate(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, Awake);
            }
            if (b.enabled && !b.enableSent && !b.destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.enableSent = true;
                if (!b.started && !b.startQueued)
                {
                    b.startQueued = true;
                    pendingStarts.Add(b);
                }
                Send(b, OnEnable);
            }
        }

        static void Deactivate(MonoBehaviour b)
        {
            StopCoroutines(b);
            if (b.enableSent)
            {
                b.enableSent = false;
                Send(b, OnDisable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (loading || b.destroyed || !b.m_GameObject.activeInHierarchy)
                return;
            if (b.enabled)
            {
                Activate(b);
            }
            else if (b.enableSent)
            {
                b.enableSent = false;
                Send(b, OnDisable);
            }
        }

        // Brings the messages of an object and its children in line with activeInHierarchy:
        // Awake (first time) and OnEnable when active, OnDisable and stopped coroutines when not.
        internal static void SyncTree(GameObject go)
        {
            if (loading || go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour b) || b.destroyed || b.m_GameObject != go)
                    continue;
                if (go.activeInHierarchy)
                    Activate(b);
                else
                    Deactivate(b);
            }
            Transform t = go.m_Transform;
            foreach (Transform child in t.m_Children.ToArray())
                if (child.m_Parent == go.m_Transform)
                    SyncTree(child.m_GameObject);
        }

        static void RunStarts()
        {
            List<MonoBehaviour> waiting = new List<MonoBehaviour>();
            for (int i = 0; i < pendingStarts.Count; i++)
            {
                MonoBehaviour b = pendingStarts[i];
                if (b.destroyed || b.started)
                {
                    b.startQueued = false;
                    continue;
                }
                if (!b.isActiveAndEnabled)
                {
                    waiting.Add(b);
                    continue;
                }
                b.started = true;
                b.startQueued = false;
                Send(b, Start);
            }
            pendingStarts = waiting;
        }

        // ------------------------------------------------------------ registry and destruction

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour b)
                behaviours.Add(b);
            if (c is Collider2D col)
                colliders.Add(col);
            if (c is Rigidbody2D rb)
                bodies.Add(rb);
            if (c is Camera cam)
                cameras.Add(cam);
        }

        static void Unregister(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
                behaviours.Remove(b);
            if (c is Collider2D col)
                colliders.Remove(col);
            if (c is Rigidbody2D rb)
                bodies.Remove(rb);
            if (c is Camera cam)
                cameras.Remove(cam);
        }

        internal static void DestroyObject(Object obj)
        {
            if (obj is GameObject go)
                DestroyGameObject(go);
            else if (obj is Transform)
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            else if (obj is Component c)
                DestroyComponent(c);
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Deactivate(b);
                if (b.awoken && !loading)
                    Send(b, OnDestroy);
            }
            c.m_GameObject.components.Remove(c);
            Unregister(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Gather(go, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b)
                        Deactivate(b);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour b && b.awoken && !loading)
                        Send(b, OnDestroy);
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
                t.m_Parent.m_Children.Remove(t);
            else
                roots.Remove(go);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                    Unregister(c);
                g.destroyed = true;
                objects.Remove(g);
            }
        }

        static void Gather(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
                Gather(child.m_GameObject, into);
        }

        // ------------------------------------------------------------ UI transforms

        internal static bool IsUIType(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI" && t.Assembly == typeof(Object).Assembly)
                    return true;
            return false;
        }

        // Swaps the object's Transform for a RectTransform in the same place of the hierarchy.
        internal static void ConvertToRect(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform)
                return;
            RectTransform rt = new RectTransform { m_GameObject = go, serial = old.serial, m_Parent = old.m_Parent, m_Children = old.m_Children };
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            foreach (Transform child in rt.m_Children)
                child.m_Parent = rt;
            if (old.m_Parent != null)
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            go.components[0] = rt;
            go.m_Transform = rt;
            old.m_Children = new List<Transform>();
            old.m_Parent = null;
        }

        // ------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = b, root = routine };
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                co.done = true;
                return co;
            }
            if (b.destroyed || !b.m_GameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the the game object '" + b.m_GameObject.name + "' is inactive!");
                co.done = true;
                return co;
            }
            co.stack.Push(routine);
            (b.coroutines ??= new List<Coroutine>()).Add(co);
            running.Add(co);
            Advance(co);
            return co;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs inside it at once.
        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogScriptException(e, co.owner.GetType().Name + " coroutine");
                    Finish(co);
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = WaitFrame;
                if (current is Coroutine other)
                {
                    co.wait = WaitRoutine;
                    co.waitFor = other;
                }
                else if (current is WaitForSeconds w)
                {
                    co.wait = WaitSeconds;
                    co.resumeAt = Time.time + w.seconds;
                }
                else if (current is WaitForEndOfFrame)
                {
                    co.wait = WaitEndOfFrame;
                }
                return;
            }
        }

        internal static void Finish(Coroutine co)
        {
            co.done = true;
            co.owner.coroutines?.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            if (b.coroutines == null)
                return;
            foreach (Coroutine co in b.coroutines.ToArray())
                Finish(co);
        }

        // A coroutine resumes at most once per step: one that already ran this frame waits.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                    continue;
                if (endOfFrame)
                {
                    if (co.wait == WaitEndOfFrame)
                        Advance(co);
                    continue;
                }
                if (co.lastFrame == Time.frameCount || co.wait == WaitEndOfFrame)
                    continue;
                if (co.wait == WaitFrame || (co.wait == WaitSeconds && Time.time >= co.resumeAt) || (co.wait == WaitRoutine && co.waitFor.done))
                    Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        // ------------------------------------------------------------ Instantiate

        // mode 0: the clone keeps the original's world placement; 1: local values under parent;
        // 2: the given world position and rotation.
        internal static Object Clone(Object original, Transform parent, int mode, Vector3 position, Quaternion rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : (original as Component)?.m_GameObject;
            if (source == null)
            {
                Object copy = (Object)memberwiseClone.Invoke(original, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> pairs = new List<Component>();
            GameObject clone = CloneTree(source, parent, map, pairs);
            clone.name = source.name + "(Clone)";
            for (int i = 0; i < pairs.Count; i += 2)
            {
                CopyFields(pairs[i], pairs[i + 1], map);
                FillEmpty(pairs[i + 1]);
            }
            if (mode == 0)
            {
                clone.m_Transform.position = source.m_Transform.position;
                clone.m_Transform.rotation = source.m_Transform.rotation;
            }
            else if (mode == 2)
            {
                clone.m_Transform.position = position;
                clone.m_Transform.rotation = rotation;
            }
            if (!loading && clone.activeInHierarchy)
                SyncTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
        {
            Transform t = src.m_Transform is RectTransform ? new RectTransform() : new Transform();
            GameObject dst = new GameObject(src.name, t, parent) { tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = dst;
            map[src.m_Transform] = t;
            pairs.Add(src.m_Transform);
            pairs.Add(t);
            for (int i = 1; i < src.components.Count; i++)
            {
                Component c = src.components[i];
                Component d = (Component)Activator.CreateInstance(c.GetType(), true);
                dst.Attach(d);
                map[c] = d;
                pairs.Add(c);
                pairs.Add(d);
            }
            foreach (Transform child in src.m_Transform.m_Children)
                CloneTree(child.m_GameObject, t, map, pairs);
            return dst;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Engine types (UnityEngine namespaces of this assembly) keep all their state; scripts
        // and plug-ins keep what the engine's serializer would.
        static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        static FieldInfo[] CopiedFields(Type t)
        {
            if (fieldCache.TryGetValue(t, out FieldInfo[] fields))
                return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            bool engine = IsEngineType(t);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsDefined(typeof(NonSerializedAttribute)))
                    continue;
                if (engine || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                    list.Add(f);
            }
            return fieldCache[t] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineType(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in CopiedFields(t))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        // References into the cloned hierarchy point into the clone; lists and arrays are copied.
        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType)
                return v;
            if (v is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                    copy.Add(CopyValue(e, map));
                return copy;
            }
            if (t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System"))
                return v;
            object clone = memberwiseClone.Invoke(v, null);
            CopyFields(v, clone, map);
            return clone;
        }

        // As the serializer leaves a script: null string, List and array fields become empty.
        internal static void FillEmpty(Component c)
        {
            for (Type t = c.GetType(); t != null && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in CopiedFields(t))
                {
                    if (f.GetValue(c) != null)
                        continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(c, "");
                    else if (ft.IsArray)
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }

        // ------------------------------------------------------------ 2D physics

        struct Shape
        {
            public Collider2D collider;
            public bool circle;
            public Vector2 center, axisX, axisY, half;
            public float radius, minX, minY, maxX, maxY;
        }

        static Shape[] shapes = new Shape[64];
        static int[] stamps = new int[64];
        static HashSet<long> previousPairs = new HashSet<long>(), currentPairs = new HashSet<long>();
        static readonly List<int> pairList = new List<int>();
        static readonly Dictionary<long, List<int>> grid = new Dictionary<long, List<int>>();
        static readonly Stack<List<int>> spareCells = new Stack<List<int>>();
        static readonly List<int> bigShapes = new List<int>();

        /// <summary>
        /// Bodies only integrate force, drag and velocity. No gravity is applied and nothing pushes
        /// colliders apart. In Unity, a default dynamic Rigidbody2D falls under gravity
        /// (gravityScale 1), and solid colliders block each other.
        /// </summary>
        static void Physics2DStep(float dt)
        {
            foreach (Rigidbody2D rb in bodies.ToArray())
            {
                if (rb.destroyed || !rb.m_GameObject.activeInHierarchy)
                    continue;
                if (rb.mass > 0)
                    rb.velocity += rb.force / rb.mass * dt;
                rb.force = Vector2.zero;
                rb.velocity *= 1f / (1f + rb.drag * dt);
                if (rb.velocity.x != 0 || rb.velocity.y != 0)
                    rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            int n = GatherShapes();
            FindPairs(n);
            currentPairs.Clear();
            // Every overlapping pair of live colliders on different objects gets trigger messages,
            // whatever isTrigger says and whether or not either side has a Rigidbody2D. Unity
            // sends trigger messages only when a Rigidbody2D is involved and at least one collider
            // is a trigger; otherwise it sends collision messages.
            for (int p = 0; p < pairList.Count; p += 2)
            {
                Collider2D a = shapes[pairList[p]].collider, b = shapes[pairList[p + 1]].collider;
                if (!Live(a) || !Live(b))
                    continue;
                long key = a.serial < b.serial ? ((long)a.serial << 32) | (uint)b.serial : ((long)b.serial << 32) | (uint)a.serial;
                int message = previousPairs.Contains(key) ? OnTriggerStay2D : OnTriggerEnter2D;
                DeliverTrigger(a.m_GameObject, message, b);
                DeliverTrigger(b.m_GameObject, message, a);
                // A contact ends when either side is deactivated or disabled by the message (despawned on contact).
                if (Live(a) && Live(b))
                    currentPairs.Add(key);
            }
            (previousPairs, currentPairs) = (currentPairs, previousPairs);
            for (int i = 0; i < n; i++)
                shapes[i].collider = null;
        }

        static bool Live(Collider2D c) => !c.destroyed && c.enabled && c.m_GameObject.activeInHierarchy;

        static void DeliverTrigger(GameObject go, int message, Collider2D other)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && Info(b).has[message])
                    Send(b, message, other);
        }

        static int GatherShapes()
        {
            int n = 0;
            foreach (Collider2D c in colliders)
            {
                if (!Live(c))
                    continue;
                if (n == shapes.Length)
                    Array.Resize(ref shapes, n * 2);
                Transform t = c.transform;
                Vector3 s = t.lossyScale;
                Shape sh = new Shape { collider = c, center = (Vector2)t.position + c.offset };
                float ex, ey;
                if (c is CircleCollider2D circle)
                {
                    sh.circle = true;
                    sh.radius = circle.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                    ex = ey = sh.radius;
                }
                else
                {
                    Vector2 size = c is BoxCollider2D box ? box.size : Vector2.zero;
                    Vector2 ax = t.rotation * Vector3.right;
                    sh.axisX = ax.sqrMagnitude > 0 ? ax.normalized : Vector2.right;
                    sh.axisY = new Vector2(-sh.axisX.y, sh.axisX.x);
                    sh.half = new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
                    ex = Math.Abs(sh.axisX.x) * sh.half.x + Math.Abs(sh.axisY.x) * sh.half.y;
                    ey = Math.Abs(sh.axisX.y) * sh.half.x + Math.Abs(sh.axisY.y) * sh.half.y;
                }
                sh.minX = sh.center.x - ex;
                sh.maxX = sh.center.x + ex;
                sh.minY = sh.center.y - ey;
                sh.maxY = sh.center.y + ey;
                shapes[n++] = sh;
            }
            return n;
        }

        // A uniform grid: each shape goes into the cells its bounds cover and is tested against
        // the shapes already there; a stamp keeps a pair from being tested twice.
        static void FindPairs(int n)
        {
            pairList.Clear();
            foreach (List<int> cell in grid.Values)
            {
                cell.Clear();
                spareCells.Push(cell);
            }
            grid.Clear();
            bigShapes.Clear();
            if (stamps.Length < n)
                stamps = new int[shapes.Length];
            float total = 0;
            for (int i = 0; i < n; i++)
            {
                stamps[i] = -1;
                total += Math.Max(shapes[i].maxX - shapes[i].minX, shapes[i].maxY - shapes[i].minY);
            }
            float cellSize = n > 0 ? Math.Max(0.5f, 2 * total / n) : 1;
            for (int i = 0; i < n; i++)
            {
                ref Shape sh = ref shapes[i];
                long x0 = (long)Math.Floor(sh.minX / cellSize), x1 = (long)Math.Floor(sh.maxX / cellSize);
                long y0 = (long)Math.Floor(sh.minY / cellSize), y1 = (long)Math.Floor(sh.maxY / cellSize);
                foreach (int j in bigShapes)
                    Test(j, i);
                if ((x1 - x0 + 1) * (y1 - y0 + 1) > 256)
                {
                    for (int j = 0; j < i; j++)
                        Test(j, i);
                    bigShapes.Add(i);
                    continue;
                }
                for (long x = x0; x <= x1; x++)
                {
                    for (long y = y0; y <= y1; y++)
                    {
                        long key = (x << 32) ^ (y & 0xffffffffL);
                        if (!grid.TryGetValue(key, out List<int> cell))
                            grid[key] = cell = spareCells.Count > 0 ? spareCells.Pop() : new List<int>();
                        foreach (int j in cell)
                            Test(j, i);
                        cell.Add(i);
                    }
                }
            }
        }

        static void Test(int j, int i)
        {
            if (stamps[j] == i)
                return;
            stamps[j] = i;
            ref Shape a = ref shapes[j];
            ref Shape b = ref shapes[i];
            if (a.maxX < b.minX || b.maxX < a.minX || a.maxY < b.minY || b.maxY < a.minY)
                return;
            if (a.collider.m_GameObject == b.collider.m_GameObject)
                return;
            if (Overlap(ref a, ref b))
            {
                pairList.Add(j);
                pairList.Add(i);
            }
        }

        static bool Overlap(ref Shape a, ref Shape b)
        {
            if (a.circle && b.circle)
                return (a.center - b.center).sqrMagnitude < (a.radius + b.radius) * (a.radius + b.radius);
            if (a.circle)
                return CircleBox(ref a, ref b);
            if (b.circle)
                return CircleBox(ref b, ref a);
            Vector2 d = b.center - a.center;
            foreach (Vector2 axis in new[] { a.axisX, a.axisY, b.axisX, b.axisY })
            {
                float ra = a.half.x * Math.Abs(Vector2.Dot(a.axisX, axis)) + a.half.y * Math.Abs(Vector2.Dot(a.axisY, axis));
                float rb = b.half.x * Math.Abs(Vector2.Dot(b.axisX, axis)) + b.half.y * Math.Abs(Vector2.Dot(b.axisY, axis));
                if (Math.Abs(Vector2.Dot(d, axis)) >= ra + rb)
                    return false;
            }
            return true;
        }

        static bool CircleBox(ref Shape c, ref Shape box)
        {
            Vector2 d = c.center - box.center;
            float lx = Vector2.Dot(d, box.axisX), ly = Vector2.Dot(d, box.axisY);
            float dx = lx - Mathf.Clamp(lx, -box.half.x, box.half.x), dy = ly - Mathf.Clamp(ly, -box.half.y, box.half.y);
            return dx * dx + dy * dy < c.radius * c.radius;
        }
    }
}
