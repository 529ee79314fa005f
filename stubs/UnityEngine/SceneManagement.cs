// Stand-in for the engine's scene management: scenes are built from the host's scene table by name.
using System.IO;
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
        public int handle { get { return data == null ? 0 : data.handle; } }
        public GameObject[] GetRootGameObjects() { return data == null ? new GameObject[0] : data.roots.ToArray(); }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount { get { return Engine.LoadedScenes.Count; } }
        public static Scene GetSceneAt(int index) { return new Scene(Engine.LoadedScenes[index]); }
        public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene); }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.QueueLoad(SceneName(sceneName), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.QueueLoad(SceneName(sceneName), mode); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return Engine.QueueUnload(scene.data); }

        /// <summary>"Assets/Resources/Scenes/0SplashScene.unity" and "0SplashScene" name the same scene.</summary>
        static string SceneName(string nameOrPath) { return Path.GetFileNameWithoutExtension(nameOrPath); }

        internal static void ClearHandlers() { sceneLoaded = null; }
        internal static void RaiseLoaded(SceneData data, LoadSceneMode mode) { sceneLoaded?.Invoke(new Scene(data), mode); }
    }
}
