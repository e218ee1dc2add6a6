// Stand-in for the engine's UnityEngine.SceneManagement: scenes are not written, so a load makes an empty scene of that name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    public struct CreateSceneParameters
    {
        public LocalPhysicsMode localPhysicsMode;
        public CreateSceneParameters(LocalPhysicsMode physicsMode) { localPhysicsMode = physicsMode; }
    }

    internal sealed class SceneData
    {
        static int s_NextHandle = 1;
        public readonly int m_Handle = s_NextHandle++;
        public readonly string m_Name;
        public readonly int m_BuildIndex;
        public readonly List<GameObject> m_Roots = new List<GameObject>();
        public bool m_Loaded = true;

        public SceneData(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }

        public Scene Handle { get { return new Scene(m_Handle); } }
    }

    [Serializable]
    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        internal SceneData Data { get { return SceneManager.Find(m_Handle); } }

        public int handle { get { return m_Handle; } }
        public string name { get { return Data?.m_Name; } }
        /// <summary>
        /// The path is made from the name under Assets/Scenes, while Unity gives the real asset
        /// path of the scene file.
        /// </summary>
        public string path { get { return Data == null ? "" : "Assets/Scenes/" + Data.m_Name + ".unity"; } }
        public int buildIndex { get { return Data?.m_BuildIndex ?? -1; } }
        public bool isLoaded { get { return Data != null && Data.m_Loaded; } }
        public bool isDirty { get { return false; } }
        public int rootCount { get { return Data?.m_Roots.Count ?? 0; } }
        public bool IsValid() { return Data != null; }

        public GameObject[] GetRootGameObjects() { return Data?.m_Roots.Where(g => g != null).ToArray() ?? new GameObject[0]; }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object obj) { return obj is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly List<(AsyncOperation op, Action load, int readyFrame)> s_Pending = new List<(AsyncOperation, Action, int)>();
        static SceneData s_Active;
        static SceneData s_DontDestroy;
        static bool s_TaskAdded;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData ActiveSceneData
        {
            get
            {
                if (s_Active == null) ResetScenes();
                return s_Active;
            }
        }

        internal static SceneData DontDestroyOnLoadScene
        {
            get { return s_DontDestroy ?? (s_DontDestroy = new SceneData("DontDestroyOnLoad", -1)); }
        }

        internal static SceneData Find(int handle)
        {
            if (s_DontDestroy != null && s_DontDestroy.m_Handle == handle) return s_DontDestroy;
            return s_Scenes.FirstOrDefault(s => s.m_Handle == handle);
        }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_DontDestroy = null;
            s_Active = new SceneData("Untitled", -1);
            s_Scenes.Add(s_Active);
            if (!s_TaskAdded)
            {
                s_TaskAdded = true;
                EngineLoop.AddFrameTask(ProcessPending);
            }
        }

        public static int sceneCount { get { return ActiveSceneData == null ? 0 : s_Scenes.Count; } }
        /// <summary>
        /// BuildIndexOf adds a name on the first load of that name, so this counts the distinct
        /// names loaded so far and build indices follow load order; Unity gives the fixed number of
        /// scenes in the build settings.
        /// </summary>
        public static int sceneCountInBuildSettings { get { return s_BuildOrder.Count; } }

        public static Scene GetActiveScene() { return ActiveSceneData.Handle; }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || data == s_DontDestroy) return false;
            SceneData previous = s_Active;
            s_Active = data;
            if (previous != data) activeSceneChanged?.Invoke(previous?.Handle ?? default, data.Handle);
            return true;
        }

        public static Scene GetSceneAt(int index) { return s_Scenes[index].Handle; }

        public static Scene GetSceneByName(string name)
        {
            return s_Scenes.FirstOrDefault(s => s.m_Name == name || s.Handle.path == name)?.Handle ?? default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return s_Scenes.FirstOrDefault(s => s.m_BuildIndex == buildIndex)?.Handle ?? default;
        }

        public static Scene CreateScene(string sceneName) { return CreateScene(sceneName, new CreateSceneParameters()); }

        /// <summary>
        /// The parameters are ignored, so no local physics scene is made for any LocalPhysicsMode;
        /// Unity creates one when the mode asks for it.
        /// </summary>
        public static Scene CreateScene(string sceneName, CreateSceneParameters parameters)
        {
            var data = new SceneData(sceneName, -1);
            ActiveSceneData.GetHashCode();
            s_Scenes.Add(data);
            return data.Handle;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (scene.Data != null && go.transform.parent == null) go.MoveToScene(scene.Data);
        }

        static int BuildIndexOf(string name)
        {
            if (!s_BuildOrder.Contains(name)) s_BuildOrder.Add(name);
            return s_BuildOrder.IndexOf(name);
        }

        static string NameOf(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < s_BuildOrder.Count ? s_BuildOrder[buildIndex] : "Scene" + buildIndex;
        }

        /// <summary>Loads at the end of this frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending.Add((new AsyncOperation(), () => DoLoad(sceneName, mode), Time.frameCount));
        }

        /// <summary>
        /// An index outside the names seen so far becomes the name "Scene" plus the index, and an
        /// empty scene of that name is loaded; Unity logs an error, because the scene is not in the
        /// build settings.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(NameOf(sceneBuildIndex), mode); }

        /// <summary>Completes over a few frames; holds at 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            // Readiness is a fixed two frames after the request, whatever the scene holds; Unity's
            // progress follows the real load time.
            s_Pending.Add((op, () => DoLoad(sceneName, mode), Time.frameCount + 2));
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = scene.Data;
            if (data == null || s_Scenes.Count <= 1) return null;
            var op = new AsyncOperation();
            s_Pending.Add((op, () => Unload(data), Time.frameCount + 1));
            return op;
        }

        static void ProcessPending()
        {
            foreach (var p in s_Pending.ToList())
            {
                if (Time.frameCount < p.readyFrame)
                {
                    p.op.progress = Math.Min(0.9f, p.op.progress + 0.45f);
                    continue;
                }
                p.op.progress = 0.9f;
                if (!p.op.allowSceneActivation) continue;
                s_Pending.Remove(p);
                p.load();
                p.op.Complete();
            }
        }

        static void Unload(SceneData data)
        {
            if (!s_Scenes.Contains(data)) return;
            foreach (GameObject root in data.m_Roots.ToList()) if (root != null) root.DestroyNow();
            data.m_Loaded = false;
            s_Scenes.Remove(data);
            if (s_Active == data) s_Active = s_Scenes.FirstOrDefault();
            sceneUnloaded?.Invoke(data.Handle);
        }

        static void DoLoad(string sceneName, LoadSceneMode mode)
        {
            var data = new SceneData(sceneName, BuildIndexOf(sceneName));
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in s_Scenes.ToList()) Unload(old);
            }
            s_Scenes.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null) SetActiveScene(data.Handle);
            Time.MarkLevelLoaded();
            sceneLoaded?.Invoke(data.Handle, mode);
        }
    }
}
