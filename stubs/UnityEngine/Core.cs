// Stand-in for UnityEngine (Unity engine): objects, game objects, components, behaviours and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objectName;
        internal virtual void SetName(string n) { objectName = n; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object o) => o is Object x ? this == x : (o == null && destroyed);

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(b, null)) return !Alive(a);
            if (ReferenceEquals(a, null)) return !Alive(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        /// <summary>
        /// Only components on live, active game objects are searched, so a GameObject type is never
        /// found here, whereas Unity's FindObjectOfType can also return game objects.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, position, rotation);

        internal Object CloneRaw()
        {
            var c = (Object)MemberwiseClone();
            c.instanceId = ++nextId;
            c.destroyed = false;
            return c;
        }
    }

    public enum Space { World = 0, Self = 1 }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal Transform transformRef;
        internal bool activeSelfFlag = true;
        internal SceneData sceneData;

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag not defined in the Tag
        /// Manager is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneData = SceneData.ForNewObject();
            Engine.objects.Add(this);
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transformRef = rect ? new RectTransform() : new Transform();
            transformRef.go = this;
            this.components.Add(transformRef);
            sceneData.roots.Add(this);
            foreach (var t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public Transform transform => transformRef;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !destroyed && (transformRef.parentRef is null || transformRef.parentRef.go.activeInHierarchy);
        public Scene scene => new Scene(sceneData);

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            var before = Engine.ActiveStates(this);
            activeSelfFlag = value;
            Engine.ApplyActivation(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            if (type == typeof(RectTransform))
            {
                if (transformRef is RectTransform existing) return existing;
                var rt = new RectTransform();
                rt.go = this;
                transformRef.CopyTo(rt);
                components[components.IndexOf(transformRef)] = rt;
                transformRef.destroyed = true;
                transformRef = rt;
                return rt;
            }
            if (type == typeof(Transform)) return transformRef;
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.InitSerialized(c);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            if (activeInHierarchy) Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in transformRef.children)
            {
                c = child.go.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (c is T t) list.Add(t);
            foreach (var child in transformRef.children) child.go.CollectInChildren(list, includeInactive);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (var t = transformRef; t is not null; t = t.parentRef)
            {
                if (!t.go.activeInHierarchy) continue;
                var c = t.go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (name.IndexOf('/') < 0) { if (go.name == name) return go; continue; }
                string path = Engine.PathOf(go.transformRef);
                if (name.StartsWith("/") ? path == name : path.EndsWith("/" + name)) return go;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in Engine.objects)
                if (!go.destroyed && go.activeInHierarchy && go.tag == tag) list.Add(go);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transformRef;
        public string tag { get => go.tag; set => go.tag = value; }
        internal override string GetName() => go is not null ? go.name : base.GetName();
        internal override void SetName(string n) { if (go is not null) go.name = n; else base.SetName(n); }
        internal virtual void OnComponentDestroyed() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;
        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && go is not null && !destroyed && go.activeInHierarchy && mb.awoken)
                {
                    if (value && !mb.enableCalled) { mb.enableCalled = true; Engine.Call(mb, "OnEnable"); }
                    else if (!value && mb.enableCalled) { mb.enableCalled = false; Engine.Call(mb, "OnDisable"); }
                }
            }
        }
        public bool isActiveAndEnabled => enabledFlag && go is not null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) => Run(routine);

        Coroutine Run(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go is null || destroyed || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMessage(GetType(), methodName, value != null ? 1 : 0);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var ps = m.GetParameters();
            object result;
            try { result = m.Invoke(this, ps.Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Engine.Report(e.InnerException); return null; }
            return result is IEnumerator e2 ? Run(e2) : null;
        }

        /// <summary>
        /// This stub has no StopCoroutine(string), unlike Unity, so a coroutine started by name can
        /// be stopped only through the returned Coroutine or StopAllCoroutines.
        /// </summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }

        /// <summary>Calls the method of that name after time seconds (scaled time), after Update.</summary>
        public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = methodName, due = Time.time + time });

    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the Type overload exists, and the object comes from Activator alone, so Awake and
        /// OnEnable never run on it; Unity's CreateInstance also has a generic form and calls them.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 lp;
        internal Quaternion lr = Quaternion.identity;
        internal Vector3 ls = Vector3.one;
        internal Transform parentRef;
        internal List<Transform> children = new List<Transform>();

        internal void CopyTo(Transform t)
        {
            t.lp = lp; t.lr = lr; t.ls = ls; t.parentRef = parentRef; t.children = children;
            if (parentRef is not null) parentRef.children[parentRef.children.IndexOf(this)] = t;
            foreach (var c in children) c.parentRef = t;
        }

        public Transform parent { get => parentRef; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// The stub iterates over a copy, so children reparented or added during a foreach don't
        /// change the loop; Unity's enumerator reads children by index as it goes.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p) { for (var t = this; t is not null; t = t.parentRef) if (t == p) return true; return false; }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex() => parentRef is not null ? parentRef.children.IndexOf(this) : Engine.Siblings(this).IndexOf(go);
        public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }

        /// <summary>
        /// Only the two-argument form exists here; Unity also has SetParent(Transform), which keeps
        /// the world position as passing true does.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentRef)) return;
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            var before = Engine.ActiveStates(go);
            if (parentRef is not null) parentRef.children.Remove(this); else go.sceneData?.roots.Remove(go);
            parentRef = p;
            if (!ReferenceEquals(p, null)) { p.children.Add(this); Engine.SetScene(go, p.go.sceneData); }
            else go.sceneData?.roots.Add(go);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = !ReferenceEquals(p, null) ? p.lossyScale : Vector3.one;
                ls = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
            }
            Engine.ApplyActivation(go, before);
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => parentRef is null ? lp : parentRef.TransformPoint(lp);
            set => lp = parentRef is null ? value : parentRef.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentRef is null ? lr : parentRef.rotation * lr;
            set => lr = parentRef is null ? value : Quaternion.Inverse(parentRef.rotation) * value;
        }
        public Vector3 lossyScale => parentRef is null ? ls : Vector3.Scale(parentRef.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lp + lr * Vector3.Scale(ls, p);
            return parentRef is null ? v : parentRef.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = parentRef is null ? w : parentRef.InverseTransformPoint(w);
            v = Quaternion.Inverse(lr) * (v - lp);
            return new Vector3(ls.x != 0 ? v.x / ls.x : 0, ls.y != 0 ? v.y / ls.y : 0, ls.z != 0 ? v.z / ls.z : 0);
        }

        public void Translate(Vector3 v, Space relativeTo = Space.Self) => position += relativeTo == Space.Self ? rotation * v : v;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>Kept equal to the local position's x and y (anchors are taken as meeting at the parent's pivot).</summary>
        public Vector2 anchoredPosition { get => new Vector2(lp.x, lp.y); set => lp = new Vector3(value.x, value.y, lp.z); }
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
    }

    // Attributes: markers only.
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// min and max are dropped; Unity's RangeAttribute keeps them in its min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// Takes only one type; Unity's RequireComponent also has constructors for two or three types,
    /// which fill m_Type1 and m_Type2, and neither this stub nor AddComponent here reads those.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
