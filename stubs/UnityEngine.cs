// Stand-in for the Unity engine (UnityEngine): the object world, its components and values, and
// the engine services the game's scripts call. Plain C# with no rendering; Host.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    #region Objects

    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// As in Unity, a destroyed object compares equal to null and reads as false.
        /// </summary>
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? b && ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            if (original.transform is RectTransform rect)
            {
                var copyRect = copy.AddComponent<RectTransform>();
                copyRect.anchoredPosition = rect.anchoredPosition;
                copyRect.sizeDelta = rect.sizeDelta;
            }
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                // This is a shallow copy, so arrays, lists and references into the copied
                // hierarchy are shared with the original, whereas Unity clones serialized fields
                // and remaps such references to the copies.
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour mb)
                {
                    mb.awoken = mb.started = false;
                    mb.coroutines = new List<Coroutine>();
                }
                copy.components.Add(clone);
                // Outside scene building and under an active parent, the clone is woken here
                // before SetActive copies activeSelf, so a clone of an inactive object gets Awake,
                // OnEnable and then OnDisable; Unity wakes it only once it is activated.
                Host.Added(clone);
            }
            foreach (var child in original.transform.children.ToList())
            {
                Instantiate(child.gameObject, copy.transform);
            }
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>
        /// A child object is marked too, unlike Unity, which applies DontDestroyOnLoad only to root
        /// objects and warns for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) =>
            ((target as Component)?.gameObject ?? (GameObject)target).keep = true;

        public static T FindObjectOfType<T>() where T : Object =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy)
            {
                Host.ActiveChanged(this, value);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            if (c is Transform t && transform != null)
            {
                ReplaceTransform(t);
                return c;
            }
            components.Add(c);
            Host.Added(c);
            return c;
        }

        /// <summary>
        /// A RectTransform takes the place of the plain Transform, keeping parent and children.
        /// </summary>
        private void ReplaceTransform(Transform next)
        {
            var old = transform;
            next.parent = old.parent;
            old.parent = null;
            foreach (var child in old.children.ToList())
            {
                child.parent = next;
            }
            components.Remove(transform);
            components.Insert(0, next);
            transform = next;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// This object first, then its children depth first, skipping inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
        }

        /// <summary>
        /// An undefined tag finds nothing and gives null in this stub, unlike Unity, which throws
        /// for a tag not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        /// <summary>
        /// The component's state in one line, for the example's show command.
        /// </summary>
        public virtual string Describe() => GetType().Name;
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    mb.Send(value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public override string Describe() => GetType().Name + (enabled ? "" : " (disabled)");
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A coroutine on an inactive object still starts and takes its first step here, while
            // Unity logs an error and does not start it.
            if (destroyed)
            {
                throw new InvalidOperationException("The " + GetType().Name + " has been destroyed but you are still trying to access it.");
            }
            var c = new Coroutine(routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopAllCoroutines() => coroutines.ForEach(c => c.done = true);

        /// <summary>
        /// Calls a message such as Start or Update by name, public or private, as Unity does.
        /// </summary>
        internal void Send(string message)
        {
            var method = GetType().GetMethod(message,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes);
            if (method != null)
            {
                // A message declared as IEnumerator, such as a coroutine Start, only creates its
                // iterator here and none of its body runs, whereas Unity runs it as a coroutine.
                Host.Guard(() => method.Invoke(this, null));
            }
        }
    }

    /// <summary>
    /// A running coroutine: yield null waits a frame, a yielded IEnumerator runs to its end first.
    /// </summary>
    public sealed class Coroutine
    {
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool done;
        internal int frame;

        internal Coroutine(IEnumerator routine) => _stack.Push(routine);

        internal void Step()
        {
            frame = Host.frameCount;
            done |= !Host.Guard(() =>
            {
                while (!done && _stack.Count > 0)
                {
                    var top = _stack.Peek();
                    if (!top.MoveNext())
                    {
                        _stack.Pop();
                    }
                    else if (top.Current is IEnumerator inner)
                    {
                        _stack.Push(inner);
                    }
                    else
                    {
                        // Any other yielded value, including a Coroutine returned by
                        // StartCoroutine, waits one frame; Unity waits for a yielded Coroutine to
                        // finish.
                        return;
                    }
                }
                done = true;
            });
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    #endregion

    #region Components

    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // Only offsets add up, because this stub has no rotation or scale; Unity's world
            // position also applies the parents' rotation and scale.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            // Reparenting keeps localPosition, so the world position moves with the new parent;
            // Unity's parent setter keeps the world position instead.
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
        public override string Describe() => "at " + localPosition;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public override string Describe() => "anchored " + anchoredPosition + " size " + sizeDelta;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;

        public override string Describe() =>
            $"CanvasGroup alpha={alpha:0.00} interactable={interactable} blocksRaycasts={blocksRaycasts}";
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera".
        /// </summary>
        public static Camera main => Host.objects
            .Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
    }

    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Keeps the triggers it was given; no animation clip is played.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name) => triggers.Add(name);
        public override string Describe() => base.Describe() + " triggers=[" + string.Join(", ", triggers) + "]";
    }

    public sealed class ParticleSystem : Component
    {
        private bool _emitting = true;

        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) => _system = system;

            public bool enabled
            {
                get => _system._emitting;
                set => _system._emitting = value;
            }
        }

        public override string Describe() => "ParticleSystem emission=" + (_emitting ? "on" : "off");
    }

    public sealed class SpriteRenderer : Component
    {
        public Color color = Color.white;

        public override string Describe() => "SpriteRenderer color=" + color;
    }

    #endregion

    #region Assets

    /// <summary>
    /// Missing art: a blank placeholder that has only its name.
    /// </summary>
    public sealed class Sprite : Object
    {
    }

    public sealed class Font : Object
    {
    }

    public sealed class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>
        /// A TextAsset is read from the Resources folder beside the program; any other asset is a
        /// blank placeholder of that name.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            // Any asset other than a TextAsset comes back as a new placeholder even when nothing
            // exists at that path, whereas Unity returns null for a missing asset.
            if (typeof(T) != typeof(TextAsset))
            {
                var asset = (T)Activator.CreateInstance(typeof(T));
                asset.name = path;
                return asset;
            }
            var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) } as T;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields writes public fields and public properties and skips
        /// private [SerializeField] fields, while Unity's JsonUtility writes public and
        /// [SerializeField] fields but no properties.
        /// </summary>
        private static JsonSerializerOptions Options(bool indented) =>
            new JsonSerializerOptions { IncludeFields = true, WriteIndented = indented };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
        public static string ToJson(object obj, bool prettyPrint = false) =>
            JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
    }

    #endregion

    #region Values

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public override string ToString() => $"({r:0.##}, {g:0.##}, {b:0.##}, {a:0.##})";
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        /// <summary>
        /// A critically damped spring toward target: omega = 2 / smoothTime, with exp(-omega * dt)
        /// taken from its series. The move is capped at maxSpeed * smoothTime and never overshoots.
        /// </summary>
        public static float SmoothDamp(float current, float target, ref float currentVelocity,
            float smoothTime, float maxSpeed, float deltaTime)
        {
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * deltaTime;
            float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float maxChange = maxSpeed * smoothTime;
            float change = Math.Clamp(current - target, -maxChange, maxChange);
            float goal = current - change;
            float temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * decay;
            float output = goal + (change + temp) * decay;
            if (target - current > 0f == output > target)
            {
                output = target;
                currentVelocity = 0f;
            }
            return output;
        }
    }

    #endregion

    #region Services

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>
    /// Touches and keys of the current frame, as the host fed them.
    /// </summary>
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Report(message?.ToString(), "", LogType.Log);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".program-save");

        /// <summary>
        /// What the game asked of the device: pages it opened and whether it quit.
        /// </summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; internal set; }

        public static int loadedLevel => SceneManagement.SceneManager.GetActiveScene().buildIndex;

        public static void LoadLevel(int index) => SceneManagement.SceneManager.LoadScene(index);

        public static void OpenURL(string url)
        {
            Host.Print("[url] " + url);
            openedURLs.Add(url);
        }

        /// <summary>
        /// Only a flag is set here and the frames go on, whereas Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            Host.Print("[quit]");
            quitRequested = true;
        }

        internal static void Report(string condition, string stackTrace, LogType type)
        {
            Host.Print("[" + type + "] " + condition + (stackTrace == "" ? "" : "\n" + stackTrace));
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            openedURLs.Clear();
            quitRequested = false;
            platform = RuntimePlatform.LinuxPlayer;
        }
    }

    #endregion
}
