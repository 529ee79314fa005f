// Stand-in for the engine's scene management: scenes are built from the host's scene table by name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name { get { return data == null ? null : data.name; } }
        public string path { get { return data == null ? null : "Assets/Scenes/" + data.name + ".unity"; } }
        public bool isLoaded { get { return data != null && data.loaded; } }
        public bool IsValid() { return data != null; }
        public int handle { get { return data == null ? 0 : data.handle; } }
        public int rootCount { get { return data == null ? 0 : data.roots.Count; } }
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.ToArray(); }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        public static int sceneCount { get { return Engine.LoadedScenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.LoadedScenes[index]); }
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }
        public static Scene GetSceneByName(string name) { return new Scene(Engine.LoadedScenes.FirstOrDefault(s => s.name == SceneName(name))); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(SceneName(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(SceneName(sceneName), mode); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Engine.QueueUnload(scene.data); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        /// <summary>"Assets/Resources/Scenes/0SplashScene.unity" and "0SplashScene" name the same scene.</summary>
        static string SceneName(string nameOrPath) { return Path.GetFileNameWithoutExtension(nameOrPath); }

        internal static void ClearHandlers() { sceneLoaded = null; sceneUnloaded = null; }
        internal static void RaiseLoaded(SceneData data, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene(data), mode); }
        internal static void RaiseUnloaded(SceneData data) { sceneUnloaded?.Invoke(new Scene(data)); }
    }
}
