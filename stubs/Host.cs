// Stand-in for the Unity engine's player loop (UnityEngine): the host's side of the engine. The
// host registers and loads scenes, runs frames and feeds touches and keys; everything the game's
// scripts see happens in here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        #region State
        /// <summary>
        /// One frame lasts a sixtieth of a second.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<string> scenes = new List<string>();
        private static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        private static readonly List<MonoBehaviour> _built = new List<MonoBehaviour>();
        private static bool _building;
        internal static string pendingScene;
        internal static Scene activeScene;
        internal static int frameCount;

        /// <summary>
        /// Every object of the world, active or not, in creation order.
        /// </summary>
        public static IReadOnlyList<GameObject> Objects => objects;
        #endregion

        #region Driving
        /// <summary>
        /// Registers a scene in build order, with the code that builds it.
        /// </summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.Add(name);
            _builders[name] = build;
        }

        public static void Touches(params Touch[] touches) => Input.touches = touches;

        public static void KeyDown(KeyCode key) => Input.keysDown.Add(key);

        /// <summary>
        /// Start for newcomers, Update, coroutines, LateUpdate, then a pending scene load.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            var running = Running().ToList();
            foreach (var b in running.Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (var b in running)
            {
                if (IsRunning(b))
                {
                    b.Send("Update");
                }
            }
            foreach (var b in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                foreach (var c in b.coroutines.ToList().Where(c => !c.done && c.frame < frameCount))
                {
                    c.Step();
                }
                b.coroutines.RemoveAll(c => c.done);
            }
            foreach (var b in running)
            {
                if (IsRunning(b))
                {
                    b.Send("LateUpdate");
                }
            }
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
            if (pendingScene != null)
            {
                LoadPendingScene();
            }
        }

        /// <summary>
        /// A fresh world: every object gone, time, input, events and the stand-ins' records cleared.
        /// </summary>
        public static void Reset()
        {
            objects.ToList().ForEach(Destroy);
            scenes.Clear();
            _builders.Clear();
            pendingScene = null;
            activeScene = default;
            Time.timeScale = 1f;
            Screen.width = 1920;
            Screen.height = 1080;
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
            SceneManager.Reset();
            Application.Reset();
            Analytics.Analytics.events.Clear();
            FMODUnity.RuntimeManager.calls.Clear();
            IOSNative.requests = 0;
        }
        #endregion

        #region Engine
        internal static void Print(string line) => Console.WriteLine(line);

        private static bool IsRunning(MonoBehaviour b) => b && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        private static IEnumerable<MonoBehaviour> Running() =>
            objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(IsRunning);

        /// <summary>
        /// Runs a message, a coroutine step or a button's call; an exception is reported as Unity
        /// reports it, and the frame goes on. Answers false when it threw.
        /// </summary>
        public static bool Guard(Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                var error = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                Application.Report(error.GetType().Name + ": " + error.Message, error.StackTrace, LogType.Exception);
                return false;
            }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b))
            {
                return;
            }
            if (_building)
            {
                _built.Add(b);
            }
            else if (b.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            b.awoken = true;
            b.Send("Awake");
            if (b.enabled && b)
            {
                b.Send("OnEnable");
            }
        }

        /// <summary>
        /// Walks the part of the hierarchy whose activeInHierarchy just changed.
        /// </summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (_building)
            {
                return;
            }
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active && !b.awoken)
                {
                    Wake(b);
                }
                else if (b.enabled && b.awoken)
                {
                    b.Send(active ? "OnEnable" : "OnDisable");
                }
                if (!active)
                {
                    b.StopAllCoroutines();
                }
            }
            foreach (var child in go.transform.children.ToList().Where(c => c.gameObject.activeSelf))
            {
                ActiveChanged(child.gameObject, active);
            }
        }

        private static void Destroy(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                foreach (var b in go.components.OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken))
                {
                    b.Send("OnDisable");
                }
            }
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
            objects.Remove(go);
        }

        /// <summary>
        /// Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes what it
        /// built and raises sceneLoaded.
        /// </summary>
        private static void LoadPendingScene()
        {
            var name = pendingScene;
            pendingScene = null;
            static bool Kept(GameObject o) => o.keep || o.transform.parent != null && Kept(o.transform.parent.gameObject);
            objects.Where(o => !Kept(o)).ToList().ForEach(Destroy);
            activeScene = new Scene(name, scenes.IndexOf(name));
            Print("[scene] " + name);
            _building = true;
            _builders[name]();
            _building = false;
            var built = _built.ToList();
            _built.Clear();
            foreach (var b in built.Where(b => b && b.gameObject.activeInHierarchy))
            {
                Wake(b);
            }
            SceneManager.Loaded(activeScene);
        }
        #endregion
    }
}
