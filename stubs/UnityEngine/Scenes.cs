// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes, loaded and unloaded over the simulated frames.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        static int nextHandle;
        internal readonly int handle = ++nextHandle;
        internal string name;
        internal bool loaded, valid = true;
        internal List<GameObject> roots = new List<GameObject>();
        internal LoadSceneMode mode;
        internal AsyncOperation loadOp, unloadOp;

        internal static SceneData building;

        /// <summary>The scene a new GameObject joins: the one being built, else the active one.</summary>
        internal static SceneData ForNewObject()
        {
            if (building != null) return building;
            if (SceneManager.active == null) SceneManager.CreateLoaded("Untitled");
            return SceneManager.active;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public bool isLoaded => data != null && data.valid && data.loaded;
        public int handle => data != null ? data.handle : 0;
        public GameObject[] GetRootGameObjects() => data != null ? data.roots.ToArray() : new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public bool Equals(Scene o) => data == o.data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static List<SceneData> scenes = new List<SceneData>();
        internal static SceneData active;
        static List<SceneData> pendingLoads = new List<SceneData>();
        static List<SceneData> pendingUnloads = new List<SceneData>();

        public static int sceneCount => scenes.Count;
        public static Scene GetActiveScene() => new Scene(active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.data;
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(scenes[index]);
        public static Scene GetSceneByName(string name)
        {
            foreach (var s in scenes) if (s.name == name) return new Scene(s);
            return new Scene(null);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // A name with no registered builder is still added and later loaded as an empty scene;
            // Unity instead logs an error, and LoadSceneAsync returns null, for a scene missing
            // from the build settings.
            var s = new SceneData { name = sceneName, mode = mode, loadOp = new AsyncOperation() };
            scenes.Add(s);
            pendingLoads.Add(s);
            return s.loadOp;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var s = scene.data;
            // Only a missing or already unloaded scene gives null here; Unity also refuses to
            // unload the last loaded scene, which this stub unloads.
            if (s == null || !s.valid) return null;
            if (s.unloadOp == null) { s.unloadOp = new AsyncOperation(); pendingUnloads.Add(s); }
            return s.unloadOp;
        }

        /// <summary>At the start of a frame: the loads and unloads asked for in earlier frames happen.</summary>
        internal static void ProcessPending()
        {
            var unloads = pendingUnloads.ToArray();
            pendingUnloads.Clear();
            foreach (var s in unloads) Unload(s);
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var s in loads)
            {
                if (!s.valid) continue;
                if (s.mode == LoadSceneMode.Single)
                    foreach (var o in scenes.ToArray()) if (o != s && o.loaded) Unload(o);
                Build(s);
                if (s.mode == LoadSceneMode.Single || active == null) active = s;
                s.loadOp.Complete();
            }
        }

        static void Build(SceneData s)
        {
            s.loaded = true;
            if (!Engine.builders.TryGetValue(s.name, out var build)) return;
            var prev = SceneData.building;
            SceneData.building = s;
            try { build(new Scene(s)); }
            finally { SceneData.building = prev; }
            // Unity wakes a scene's objects once they all exist.
            foreach (var root in s.roots.ToArray())
            {
                var before = Engine.ActiveStates(root);
                foreach (var k in new List<GameObject>(before.Keys)) before[k] = false;
                Engine.ApplyActivation(root, before);
            }
        }

        static void Unload(SceneData s)
        {
            foreach (var go in s.roots.ToArray()) Engine.DestroyNow(go);
            s.loaded = false;
            s.valid = false;
            scenes.Remove(s);
            pendingLoads.Remove(s);
            if (active == s) active = scenes.Find(x => x.loaded);
            s.unloadOp?.Complete();
        }

        internal static Scene CreateLoaded(string name)
        {
            var s = new SceneData { name = name, loaded = true };
            scenes.Add(s);
            active = s;
            return new Scene(s);
        }

        internal static void ResetAll()
        {
            scenes.Clear(); pendingLoads.Clear(); pendingUnloads.Clear();
            active = null;
        }
    }
}
