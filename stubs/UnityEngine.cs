// Stand-in for the Unity engine (not rebuilt): objects, components and their lifecycle, transforms on one overlay canvas,
// the frame loop that the host drives (Engine), time, input, screen, application, debug, PlayerPrefs and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool Alive => !destroyed;
        public static implicit operator bool(Object o) => o is not null && o.Alive;
        public static void Destroy(Object obj, float t = 0) { if (obj) Engine.pending.Add((obj, Time.time + t)); }
        /// <summary>
        /// The original is always cast to GameObject, so passing a component throws
        /// InvalidCastException here, whereas Unity clones the component's object and returns the
        /// copied component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original, parent);
        public static T[] FindObjectsOfType<T>() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            // Each object here starts with a RectTransform as its first component; Unity gives a
            // new GameObject a plain Transform.
            Attach(typeof(RectTransform));
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => self;
        public bool activeInHierarchy => self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) { if (self == value) return; self = value; Engine.Refresh(this); }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) { var c = Attach(type); Engine.Sync(c); return c; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // Like Unity's serializer: each null public field of a [Serializable] class gets a new instance.
        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.GetValue(c) == null && f.FieldType.IsDefined(typeof(SerializableAttribute), false) && !f.FieldType.IsArray && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
            return c;
        }
    }

    public class Component : Object
    {
        internal bool awoken, enabledState, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Alive => !destroyed && !gameObject.destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// Behaviour has no enabled switch here, so each component of an active object counts as
    /// enabled, unlike Unity, where a disabled Behaviour gets neither OnEnable nor Update.
    /// </summary>
    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.Step(c);
            return c;
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Coroutine { internal MonoBehaviour owner; internal IEnumerator routine; }
    public class WaitForEndOfFrame { }

    public class Transform : Component
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => parentT;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var pos = position;
            var rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            Engine.Refresh(gameObject);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsLastSibling() { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Add(this); }
        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Anchors are stored but never read: anchoredPosition is just localPosition and rect uses
        /// sizeDelta alone, whereas in Unity anchors set the reference point and, when spread, the
        /// size.
        /// </summary>
        public Vector2 sizeDelta, anchorMin, anchorMax, pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    // One overlay canvas: a world unit is a screen pixel.
    public class Camera : Behaviour
    {
        /// <summary>
        /// Any active object's camera qualifies, in order of creation; Unity picks an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c);
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x, p.y, 0);
    }

    public class Canvas : Behaviour { public RenderMode renderMode; }
    public class CanvasGroup : Behaviour { public float alpha = 1; public bool interactable = true; }

    // For the host: the frame loop and a clean start.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> pending = new List<(Object, float)>();
        static List<Coroutine> nextFrame = new List<Coroutine>(), endOfFrame = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (m != null) Catch(() => m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        internal static void Catch(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Awake once, the first time the object is active in the hierarchy, then OnEnable; OnDisable at deactivation.
        internal static void Sync(Component c)
        {
            bool on = c.gameObject.activeInHierarchy;
            if (c.destroyed || c.enabledState == on) return;
            if (!on) { c.enabledState = false; Send(c, "OnDisable"); return; }
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (!c.gameObject.activeInHierarchy || c.destroyed || c.enabledState) return;
            c.enabledState = true;
            Send(c, "OnEnable");
        }

        internal static void Refresh(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var c in g.components.ToArray()) Sync(c);
            foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
        }

        internal static void Step(Coroutine c)
        {
            // On an inactive owner the routine silently never runs, where Unity logs an error.
            if (!c.owner || !c.owner.gameObject.activeInHierarchy) return;
            bool more = false;
            Catch(() => more = c.routine.MoveNext());
            // Any yielded value other than WaitForEndOfFrame, a nested Coroutine included, resumes
            // the routine next frame; Unity waits for the nested routine to finish.
            if (more) (c.routine.Current is WaitForEndOfFrame ? endOfFrame : nextFrame).Add(c);
        }

        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            Time.time += dt;
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToArray();
            foreach (var c in live) if (c.enabledState && !c.started) { c.started = true; Send(c, "Start"); }
            foreach (var c in live) if (c.enabledState) Send(c, "Update");
            var due = nextFrame;
            nextFrame = new List<Coroutine>();
            due.ForEach(Step);
            UniRx.Observable.Tick();
            DG.Tweening.DOTween.Tick();
            due = endOfFrame;
            endOfFrame = new List<Coroutine>();
            due.ForEach(Step);
            UniRx.Observable.EndOfFrame();
            foreach (var p in pending.Where(p => p.at <= Time.time).ToArray()) { pending.Remove(p); DestroyNow(p.obj); }
            Input.keyDown = KeyCode.None;
        }

        public static void Reset()
        {
            foreach (var g in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(g);
            objects.Clear();
            pending.Clear();
            nextFrame.Clear();
            endOfFrame.Clear();
            Time.time = 0;
            Input.keyDown = KeyCode.None;
            Input.touchCount = 0;
            Application.quitRequested = false;
            PlayerPrefs.Forget();
            UniAndroidPermission.granted.Clear();
            UniRx.Observable.Reset();
            DG.Tweening.DOTween.tweens.Clear();
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (!(o is GameObject || o is Component)) { o.destroyed = true; return; }
            var g = o as GameObject;
            if (g != null) foreach (var t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
            foreach (var c in g != null ? g.components.ToArray() : new[] { (Component)o })
            {
                if (c.enabledState) { c.enabledState = false; Send(c, "OnDisable"); }
                if (c.awoken) Send(c, "OnDestroy");
                c.destroyed = true;
                if (g == null) c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
            if (g == null) return;
            g.transform.parent?.children.Remove(g.transform);
            objects.Remove(g);
        }

        // Instantiate: copies the hierarchy and its components' fields; a field pointing into the original points at its copy.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            var copy = Copy(original, null, map);
            copy.name += "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, (Component)kv.Value, map);
            copy.transform.SetParent(parent, false);
            copy.self = original.self;
            Refresh(copy);
            return copy;
        }

        static GameObject Copy(GameObject o, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(o.name) { self = parent != null && o.self };
            RectTransform t = (RectTransform)o.transform, ct = (RectTransform)g.transform;
            ct.SetParent(parent, false);
            ct.localPosition = t.localPosition;
            ct.localRotation = t.localRotation;
            ct.localScale = t.localScale;
            // Anchors are not copied, so a clone keeps zero anchors; Unity's copy carries every
            // serialized field.
            ct.sizeDelta = t.sizeDelta;
            ct.pivot = t.pivot;
            map[o] = g;
            map[t] = ct;
            foreach (var c in o.components.Skip(1)) map[c] = g.Attach(c.GetType());
            foreach (var ch in t.children) Copy(ch.gameObject, ct, map);
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(src);
                    // All instance fields, private and non-serialized included, are copied, and
                    // each UnityEvent field gets a new empty instance; Unity copies only
                    // serialized fields and keeps persistent listeners.
                    f.SetValue(dst, v is Events.UnityEventBase ? Activator.CreateInstance(f.FieldType) : v != null && map.TryGetValue(v, out var m) ? m : v);
                }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { None, Escape }

    // Set by the host: fingers down, the pointer's position, and the key down this frame.
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get; set; }
        public static KeyCode keyDown;
        public static bool GetKeyDown(KeyCode key) => key == keyDown;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 whatever the host; Unity reports the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; }
    }

    public enum SystemLanguage { English, Russian }
    public enum RenderMode { ScreenSpaceOverlay }
    public enum TextAnchor { MiddleCenter }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local/share/NeonTattoo");
        public static bool quitRequested;
        /// <summary>
        /// Only Russian or English, taken from the current UI culture; Unity reports the device
        /// language from many values.
        /// </summary>
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
        public static string temporaryCachePath => Path.Combine(persistentDataPath, "cache");
        /// <summary>
        /// Prints instead of opening the link; Quit only sets quitRequested for the host to read,
        /// where Unity closes the player.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
        public static void Quit() => quitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
    }

    // A small text file in persistentDataPath: written at each change, read at first use.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in File.ReadAllLines(FilePath).Select(l => l.Split('\t', 3)))
                        data[p[0]] = p[1] == "i" ? int.Parse(p[2]) : p[2];
                return data;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, data.Select(kv => kv.Key + (kv.Value is int ? "\ti\t" : "\ts\t") + kv.Value));
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { Data[key] = value; Write(); }
        public static void SetString(string key, string value) { Data[key] = value; Write(); }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteAll() { Data.Clear(); Write(); }
        internal static void Forget() => data = null;
    }

    // There is no asset database: an asset loads as a blank placeholder named after its path.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new() => new T { name = path };
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => Load<T>(path);
    }

    public class UnityException : Exception { }
    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    /// <summary>
    /// Adds nothing here: Unity's AddComponent also adds the required type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
