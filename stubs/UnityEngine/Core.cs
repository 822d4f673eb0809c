// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!(obj is null)) EngineLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.kept = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)EngineLoop.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineLoop.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)EngineLoop.Clone(original, parent, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true, kept, isAsset;
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when a tag not defined in the project is
        /// set, and Unity's Component.tag can also be set.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// No range check here; Unity accepts only layers 0 to 31 and logs an error for any other
        /// value.
        /// </summary>
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.gameObject = this;
            components.Add(t);
            EngineLoop.allObjects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        internal bool IsAsset => transform.root.gameObject.isAsset;
        internal bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity, which calls OnDisable on the
        /// object's enabled scripts when it stops being active in the hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) EngineLoop.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return transform;
            if (typeof(RectTransform).IsAssignableFrom(type) || type.Namespace == "UnityEngine.UI") ToRect();
            if (type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            EngineLoop.Added(c);
            return c;
        }

        void ToRect()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var rt = new RectTransform();
            rt.gameObject = this;
            rt.CopyFrom(old);
            components[0] = rt;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        internal IEnumerable<Component> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            foreach (var c in components) if (!c.destroyed) yield return c;
            foreach (Transform child in transform.children.ToArray())
                foreach (var c in child.gameObject.Tree(includeInactive)) yield return c;
        }
        public T GetComponentInChildren<T>() => Tree(false).OfType<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree(false).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                // Only enabling sends a message here; setting enabled to false sends no OnDisable,
                // which Unity would call on an awake script of an active object.
                if (value && this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) EngineLoop.Send(mb, "OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public static void print(object message) => Debug.Log(message);
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal void CopyFrom(Transform t)
        {
            localPos = t.localPos; localRot = t.localRot; localScl = t.localScl;
            parentTransform = t.parentTransform; children = t.children;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(t)] = this;
            foreach (var c in children) c.parentTransform = this;
        }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        internal Vector3 lossyScale => parentTransform is null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);
        internal Transform root => parentTransform is null ? this : parentTransform.root;

        public Vector3 position
        {
            get => parentTransform is null ? localPos : parentTransform.TransformPoint(localPos);
            set => localPos = parentTransform is null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRot : parentTransform.rotation * localRot;
            set => localRot = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        internal void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
        }

        internal Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) Rotate(eulers);
            else rotation = Quaternion.Euler(eulers.x, eulers.y, eulers.z) * rotation;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// anchoredPosition here is simply the x and y of localPosition; in Unity it is measured
        /// from the anchor reference point, so the two differ unless anchors and pivot line up.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    /// <summary>The host-facing frame loop: messages, instantiation, destruction, scene loading.</summary>
    internal static class EngineLoop
    {
        internal static List<GameObject> allObjects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        internal static string activeScene = "";
        internal static string pendingScene;
        internal static Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        internal static Action afterFixedStep = Physics.Step;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type t, string message)
        {
            if (methods.TryGetValue((t, message), out var m)) return m;
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length <= 1);
            return methods[(t, message)] = m;
        }

        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            var m = Find(b.GetType(), message);
            if (m == null) return;
            try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset;

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                behaviours.Add(b);
                if (!building && !c.gameObject.IsAsset && c.gameObject.activeInHierarchy) Wake(b);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && b.gameObject.activeInHierarchy && !b.destroyed) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (go.IsAsset || building) return;
            foreach (var b in go.Tree(false).OfType<MonoBehaviour>().ToList()) Wake(b);
        }

        internal static void ScheduleDestroy(Object obj, float at) => destroys.Add((obj, at));

        /// <summary>
        /// Destroying sends neither OnDisable nor OnDestroy here; Unity calls both on destroyed
        /// scripts that had been awakened.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.parentTransform?.children.Remove(go.transform);
                foreach (var c in go.Tree(true).ToList()) { c.destroyed = true; c.gameObject.destroyed = true; }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<Object>();
            void Copy(GameObject g)
            {
                var copy = (GameObject)g.ShallowCopy();
                map[g] = copy; made.Add(copy);
                foreach (var c in g.components) { var cc = c.ShallowCopy(); map[c] = cc; made.Add(cc); }
                foreach (var ch in g.transform.children) Copy(ch.gameObject);
            }
            Copy(src);
            foreach (var o in made) Remap(o, map);
            var root = (GameObject)map[src];
            root.name = src.name + "(Clone)";
            root.isAsset = false; root.kept = false;
            var all = made.OfType<GameObject>().ToList();
            foreach (var g in all) { g.isAsset = false; allObjects.Add(g); }
            root.transform.parentTransform = null;
            if (parent != null) root.transform.SetParent(parent, position.HasValue);
            if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
            foreach (var o in made) if (o is MonoBehaviour b) { b.awoken = b.started = false; behaviours.Add(b); }
            if (root.activeInHierarchy) Activate(root);
            Object result = original is GameObject ? root : map[original];
            return result;
        }

        /// <summary>
        /// Unlike Unity, which copies only serialized fields, every instance field is carried over
        /// here, private ones included: references into the copied tree are pointed at their
        /// copies, delegate fields are cleared, arrays and generic lists get new copies, and other
        /// objects such as dictionaries stay shared with the original.
        /// </summary>
        static void Remap(object o, Dictionary<Object, Object> map)
        {
            for (Type t = o.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(o);
                    if (v == null || f.FieldType.IsPrimitive || v is string) continue;
                    if (v is Delegate) { f.SetValue(o, null); continue; }
                    if (v is Object uo) { if (map.TryGetValue(uo, out var m)) f.SetValue(o, m); continue; }
                    if (v is Array arr)
                    {
                        var copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out var me)) copy.SetValue(me, i);
                        f.SetValue(o, copy);
                    }
                    else if (v is IList list && f.FieldType.IsGenericType)
                    {
                        var copy = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in list) copy.Add(e is Object ue && map.TryGetValue(ue, out var me) ? me : e);
                        f.SetValue(o, copy);
                    }
                }
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToList())
                if (Live(b))
                {
                    if (!b.started) { b.started = true; Send(b, "Start"); }
                    Send(b, message);
                }
        }

        /// <summary>Runs one frame: Start, fixed steps, Update, LateUpdate, OnGUI, destroys, scene load.</summary>
        internal static void Frame()
        {
            // Each frame lasts exactly one over targetFrameRate seconds (a sixtieth if unset),
            // scaled by timeScale, whatever real time has passed; Unity measures real elapsed
            // time.
            float dt = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.frameDelta = dt * Time.timeScale;
            Time.currentTime += Time.frameDelta;
            foreach (var b in behaviours.ToList())
                if (Live(b) && !b.started) { b.started = true; Send(b, "Start"); }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.currentTime + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixed = true;
                Each("FixedUpdate");
                afterFixedStep?.Invoke();
                Time.inFixed = false;
            }
            Each("Update");
            Each("LateUpdate");
            Each("OnGUI");
            GUI.tapped = null;
            foreach (var d in destroys.ToList())
                if (d.at <= Time.currentTime) { destroys.Remove(d); if (!d.obj.destroyed) DestroyNow(d.obj); }
            behaviours.RemoveAll(b => b.destroyed);
            allObjects.RemoveAll(g => g.destroyed);
            if (pendingScene != null) LoadNow();
        }

        internal static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!sceneBuilders.TryGetValue(name, out var builder))
            {
                // As the engine does with a scene that is not in the build: an error, and the scene stays.
                Debug.LogError("Scene '" + name + "' couldn't be loaded; scenes: " + string.Join(", ", sceneBuilders.Keys));
                return;
            }
            foreach (var g in allObjects.ToList())
                if (!g.destroyed && !g.IsAsset && g.transform.parent is null && !g.kept) DestroyNow(g);
            destroys.RemoveAll(d => d.obj.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            allObjects.RemoveAll(g => g.destroyed);
            activeScene = sceneBuilders.Keys.First(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
            Build(builder);
        }

        static bool building;

        /// <summary>Makes a scene's objects as a scene file does: every field is set before the first Awake.</summary>
        internal static void Build(Action make)
        {
            building = true;
            try { make(); }
            finally { building = false; }
            foreach (var b in behaviours.ToList())
                if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy && !b.gameObject.IsAsset) Wake(b);
        }
    }
}
