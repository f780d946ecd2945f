// Stand-in for UnityEngine.SceneManagement: scenes are built by builders the host registers by name
// (build index = order of registration). Loads and unloads take effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Hosting;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        internal Engine.SceneData Data { get { var h = m_Handle; return Engine.Scenes.FirstOrDefault(s => s.Handle == h); } }
        public int handle => m_Handle;
        public string name => Data?.Name ?? (m_Handle == Engine.DontDestroyHandle ? "DontDestroyOnLoad" : null);
        /// <summary>
        /// The path is just the scene name here. In Unity it is the scene asset's path in the
        /// project, such as a path under Assets ending in .unity.
        /// </summary>
        public string path => name;
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data != null || m_Handle == Engine.DontDestroyHandle;
        public bool IsValid() => Data != null || m_Handle == Engine.DontDestroyHandle;
        public GameObject[] GetRootGameObjects() { var h = m_Handle; return Engine.SceneObjects().Where(g => g.m_SceneHandle == h && g.transform.parent == null).ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static int sceneCount => Engine.Scenes.Count;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneHandle);
        public static Scene GetSceneAt(int index) => new Scene(Engine.Scenes[index].Handle);
        public static Scene GetSceneByName(string name) => new Scene(Engine.Scenes.FirstOrDefault(s => s.Name == name)?.Handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Engine.Scenes.FirstOrDefault(s => s.BuildIndex == buildIndex)?.Handle ?? 0);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(Engine.SceneBuilders[sceneBuildIndex].Key, mode);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(Engine.SceneBuilders[sceneBuildIndex].Key, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Engine.QueueUnload(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Engine.QueueUnload(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.QueueUnload(scene);

        internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
        internal static void ClearEvents() { sceneLoaded = null; sceneUnloaded = null; }
    }
}
