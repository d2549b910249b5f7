// Stand-in for Unity's UnityEngine.SceneManagement and UnityEngine.Events: scenes by name or build
// index, loaded at the end of the frame by Host, and plain events.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Host.activeScene;

        /// <summary>
        /// Takes effect at the end of the current frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = Host.scenes[sceneBuildIndex];

        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void Reset() => sceneLoaded = null;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void RemoveAllListeners() => _listeners.Clear();
        public void Invoke() => new List<UnityAction>(_listeners).ForEach(l => l());
    }
}
