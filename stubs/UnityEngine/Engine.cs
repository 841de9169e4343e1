// Stand-in for UnityEngine (Unity engine): the simulated frame loop, life cycle messages, coroutines, time and the host's handle (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's handle on the simulated engine.</summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        public static event Action ResetHooks;
        public static event Action AfterUpdate;
        public static string ResourcesPath = "Resources";
        public static string PersistentDataPath = System.IO.Path.GetTempPath();
        public static string StreamingAssetsPath = "StreamingAssets";
        public static string TemporaryCachePath = System.IO.Path.GetTempPath();
        public static List<string> OpenedUrls = new List<string>();
        /// <summary>Exceptions thrown by game code inside messages and coroutines (Unity logs them and goes on).</summary>
        public static List<Exception> Exceptions = new List<Exception>();

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal struct PendingInvoke { public MonoBehaviour target; public string method; public float due; }
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        static List<Object> pendingDestroy = new List<Object>();
        static List<KeyValuePair<float, Object>> timedDestroy = new List<KeyValuePair<float, Object>>();
        internal static Dictionary<string, Action<Scene>> builders = new Dictionary<string, Action<Scene>>();

        public static void RegisterScene(string name, Action<Scene> build) { builders[name] = build; }

        /// <summary>Makes a loaded scene at once and sets it active (the host's resident scene).</summary>
        public static Scene CreateScene(string name) => SceneManager.CreateLoaded(name);

        public static void Reset()
        {
            foreach (var s in SceneManager.scenes.ToArray())
                foreach (var go in s.roots.ToArray()) DestroyNow(go);
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
            pendingDestroy.Clear(); timedDestroy.Clear(); builders.Clear();
            SceneManager.ResetAll();
            Time.ResetAll();
            Input.ResetAll();
            // Every reset seeds UnityEngine.Random with 0, so each run draws the same numbers,
            // whereas Unity picks a different seed on each start.
            Random.InitState(0);
            Physics2D.ResetAll();
            Resources.ResetAll();
            OpenedUrls.Clear();
            Exceptions.Clear();
            ResetHooks?.Invoke();
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float s) { RunFrames(Mathf.CeilToInt(s / FrameTime - 0.0001f)); }

        public static void Frame()
        {
            Time.BeginFrame();
            SceneManager.ProcessPending();
            CallStarts();
            // Fixed steps catch up with all the game time that has passed, with no limit; Unity
            // caps how much time one frame may cover through Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixed();
                foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Call(mb, "FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.EndFixed();
            }
            CallStarts();
            foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Call(mb, "Update");
            foreach (var inv in invokes.ToArray())
                if (inv.due <= Time.time + 1e-5f)
                {
                    invokes.Remove(inv);
                    if (!inv.target.destroyed) Call(inv.target, inv.method);
                }
            foreach (var c in coroutines.ToArray()) if (!c.done && c.Ready()) c.Step();
            coroutines.RemoveAll(c => c.done);
            AfterUpdate?.Invoke();
            foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Call(mb, "LateUpdate");
            foreach (var mb in behaviours.ToArray()) if (Runs(mb)) Call(mb, "OnGUI");
            EndOfFrameDestroy();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour mb) => mb.started && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy;

        static void CallStarts()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || !mb.awoken || mb.destroyed || !mb.enabledFlag || !mb.go.activeInHierarchy) continue;
                mb.started = true;
                if (Invoke(mb, "Start", null, false) is IEnumerator e && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
        }

        static void EndOfFrameDestroy()
        {
            for (int i = timedDestroy.Count - 1; i >= 0; i--)
                if (timedDestroy[i].Key <= Time.time + 1e-5f) { pendingDestroy.Add(timedDestroy[i].Value); timedDestroy.RemoveAt(i); }
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) if (!o.destroyed) DestroyNow(o);
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }
            else timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Subtree(go, tree);
                foreach (var g in tree)
                    if (g.activeInHierarchy) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Deactivate(mb);
                var t = go.transformRef;
                if (t.parentRef is not null) { t.parentRef.children.Remove(t); t.parentRef = null; }
                else go.sceneData?.roots.Remove(go);
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                    objects.Remove(g);
                }
            }
            else if (obj is Transform tr) DestroyNow(tr.go);
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb) Deactivate(mb);
                DestroyComponent(comp);
                comp.go.components.Remove(comp);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            c.destroyed = true;
            c.OnComponentDestroyed();
        }

        // ---- activation ----
        internal static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.transformRef.children.ToArray()) Subtree(c.go, list);
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
        {
            var list = new List<GameObject>();
            Subtree(go, list);
            var d = new Dictionary<GameObject, bool>();
            foreach (var g in list) d[g] = g.activeInHierarchy;
            return d;
        }

        internal static void ApplyActivation(GameObject go, Dictionary<GameObject, bool> before)
        {
            foreach (var kv in before)
            {
                var g = kv.Key;
                if (g.destroyed) continue;
                bool now = g.activeInHierarchy;
                if (now && !kv.Value) foreach (var c in g.components.ToArray()) Activate(c);
                else if (!now && kv.Value) foreach (var c in g.components.ToArray()) if (c is MonoBehaviour mb) Deactivate(mb);
            }
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (SceneData.building != null && mb.go.sceneData == SceneData.building) return; // after the whole scene is built
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledFlag && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy) { mb.enableCalled = true; Call(mb, "OnEnable"); }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable"); }
        }

        internal static void SetScene(GameObject go, SceneData s)
        {
            go.sceneData = s;
            foreach (var c in go.transformRef.children) SetScene(c.go, s);
        }

        internal static string PathOf(Transform t) => t.parentRef is null ? "/" + t.name : PathOf(t.parentRef) + "/" + t.name;
        internal static List<GameObject> Siblings(Transform t) => t.go.sceneData != null ? t.go.sceneData.roots : new List<GameObject>();

        // ---- messages ----
        static Dictionary<(Type, string, int), MethodInfo> messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The method of that name on the type or the nearest base declaring one (any access).</summary>
        internal static MethodInfo FindMessage(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (messageCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n > 1) continue;
                    if (best == null || n == args) best = mi;
                }
                if (best != null) { m = best; break; }
            }
            messageCache[key] = m;
            return m;
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
        {
            return FindMessage(mb.GetType(), name, withArg ? 1 : 0) != null && Invoke(mb, name, arg, withArg) != Missing;
        }

        static readonly object Missing = new object();

        internal static object Invoke(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            var m = FindMessage(mb.GetType(), name, withArg ? 1 : 0);
            if (m == null) return Missing;
            try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
            catch (ArgumentException e) { Report(e); return null; }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.go;
            if (srcRoot == null)
            {
                var copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CloneTree(srcRoot, map);
            foreach (var kv in map) if (kv.Value is Component cc) Remap(cc, map);
            root.name = srcRoot.name + "(Clone)";
            var scene = SceneData.ForNewObject();
            SetScene(root, scene);
            var before = ActiveStates(root);
            foreach (var k in new List<GameObject>(before.Keys)) before[k] = false;
            var t = root.transformRef;
            scene.roots.Add(root);
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            ApplyActivation(root, before);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var n = (GameObject)src.CloneRaw();
            n.components = new List<Component>();
            map[src] = n;
            objects.Add(n);
            foreach (var c in src.components)
            {
                var cc = (Component)c.CloneRaw();
                cc.go = n;
                map[c] = cc;
                n.components.Add(cc);
                if (cc is Transform t) { n.transformRef = t; t.children = new List<Transform>(); t.parentRef = null; }
                if (cc is MonoBehaviour mb)
                {
                    mb.awoken = mb.enableCalled = mb.started = false;
                    mb.coroutines = new List<Coroutine>();
                    behaviours.Add(mb);
                }
            }
            foreach (var child in src.transformRef.children)
            {
                var cn = CloneTree(child.go, map);
                cn.transformRef.parentRef = n.transformRef;
                n.transformRef.children.Add(cn.transformRef);
            }
            return n;
        }

        // Unity's serializer: a serialized field is public or [SerializeField], not static, const or [NonSerialized].
        static bool IsSerialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));

        static bool IsPlainSerializable(Type t) => t.IsClass && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        static bool UnitySerializable(Type t) => t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || IsPlainSerializable(t);

        static bool IsGameType(Type t) => t.Assembly != typeof(Object).Assembly;

        /// <summary>Like Unity when it makes a component: serialized strings, lists, arrays and [Serializable] classes of the game's own fields are never null.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            if (depth > 7) return;
            for (var t = o.GetType(); t != null && IsGameType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (IsPlainSerializable(ft) && !ft.IsAbstract)
                    {
                        var v = Activator.CreateInstance(ft, true);
                        InitSerialized(v, depth + 1);
                        f.SetValue(o, v);
                    }
                }
        }

        /// <summary>Like Unity's Instantiate: serialized values are copied (plain classes, lists and arrays deeply), the rest comes fresh from the constructor.</summary>
        static object CopySerialized(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Array arr)
            {
                var na = (Array)arr.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(CopySerialized(na.GetValue(i), map), i);
                return na;
            }
            var t = v.GetType();
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopySerialized(e, map));
                return nl;
            }
            if (!IsPlainSerializable(t)) return v;
            var copy = Activator.CreateInstance(t, true);
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && UnitySerializable(f.FieldType)) f.SetValue(copy, CopySerialized(f.GetValue(v), map));
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            object fresh = IsGameType(c.GetType()) ? Activator.CreateInstance(c.GetType(), true) : null;
            for (var t = c.GetType(); t != null && IsGameType(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(c, IsSerialized(f) && UnitySerializable(f.FieldType) ? CopySerialized(f.GetValue(c), map) : f.GetValue(fresh));
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                if (IsGameType(t)) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(c);
                    if (v is Object o) { if (map.TryGetValue(o, out var m)) f.SetValue(c, m); }
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out var m)) na.SetValue(m, i);
                        f.SetValue(c, na);
                    }
                    else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)
                             && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        f.SetValue(c, nl);
                    }
                    else if (v != null && IsPlainSerializable(v.GetType())) f.SetValue(c, CopySerialized(v, map));
                }
            }
        }
    }

    public static class Time
    {
        static float scaledTime, fixedT;
        static bool inFixed;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Outside FixedUpdate a frame lasts exactly Engine.FrameTime times timeScale, unlike
        /// Unity, where deltaTime follows the measured frame time: with timeScale 0.5 every frame
        /// is 1/120 s, about 0.00833 s. There is no unscaled or real-time clock in this stub.
        /// </summary>
        public static float deltaTime => inFixed ? fixedDeltaTime : (frameCount == 0 ? 0 : Engine.FrameTime * timeScale);
        public static float time => inFixed ? fixedT : scaledTime;
        public static float fixedTime => fixedT;

        internal static void BeginFrame()
        {
            frameCount++;
            scaledTime += Engine.FrameTime * timeScale;
        }
        internal static void BeginFixed() { fixedT += fixedDeltaTime; inFixed = true; }
        internal static void EndFixed() { inFixed = false; }
        internal static void ResetAll()
        {
            scaledTime = fixedT = 0; frameCount = 0; inFixed = false;
            timeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// Only isDone exists here; Unity's AsyncOperation also has progress, allowSceneActivation,
    /// priority and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone => done;
        internal void Complete() { done = true; }
    }

    /// <summary>A running coroutine: a stack of nested enumerators run inline.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float waitTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        internal bool Ready()
        {
            switch (wait)
            {
                case WaitForSeconds _: return Time.frameCount > waitFrame && Time.time >= waitTime - 1e-5f;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > waitFrame;
            }
        }

        internal void Step()
        {
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); Stop(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                waitFrame = Time.frameCount;
                wait = y;
                switch (y)
                {
                    case WaitForSeconds w: waitTime = Time.time + w.seconds; return;
                    case Coroutine c: if (c.done) continue; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    case IEnumerator e: stack.Push(e); continue;
                    default: return;
                }
            }
            Stop();
        }
    }
}
