// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): destroyed objects compare equal to null, Instantiate deep-copies a hierarchy the
// way Unity serializes it, and messages are found by name at any access, base classes too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public partial class Object
    {
        static int nextId;
        internal int id = ++nextId;
        internal bool destroyed;
        string ownName;

        public virtual string name
        {
            get { return ownName; }
            set { ownName = value; }
        }

        public int GetInstanceID() => id;

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => id;
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj, float t = 0)
        {
            if (obj) Runtime.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyObject(Object obj, float t = 0) => Destroy(obj, t);

        public static void DestroyImmediate(Object obj)
        {
            if (obj) Runtime.DestroyNow(obj);
        }

        // One scene only: nothing is unloaded, so there is nothing to keep.
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object =>
            Runtime.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault(c => c);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, false);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Cloner.Clone(original, null, t => { t.position = position; t.rotation = rotation; }, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Clone(original, parent, null, worldPositionStays);
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool awoken;
        bool active = true;
        /// <summary>
        /// Any string can be set as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Runtime.objects.Add(this);
            awoken = true;
            foreach (Type t in types) AddComponent(t);
        }

        // Used by Instantiate: a bare object, registered and woken by the caller.
        internal GameObject(string name, bool active)
        {
            this.name = name;
            this.active = active;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (value == active) return;
            var before = Runtime.ActiveStates(this);
            active = value;
            Runtime.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (awoken && !Runtime.loading && activeInHierarchy) Runtime.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => c && t.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.OfType<T>().Where(c => (c as Object)).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            found.AddRange(g.GetComponents<T>());
            foreach (Transform child in g.transform.children.ToList()) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
            {
                if (!b) continue;
                MethodInfo m = Runtime.FindMessage(b.GetType(), methodName, true);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
                object result = Runtime.Call(b, m, args);
                if (result is IEnumerator routine) b.StartCoroutine(routine);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject g in Runtime.objects.ToList())
            {
                if (!g.activeInHierarchy || g.name != path[path.Length - 1]) continue;
                Transform t = g.transform;
                int i = path.Length - 2;
                while (i >= 0 && t.parent != null && t.parent.name == path[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t.parent == null)) return g;
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Runtime.objects.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public partial class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
    }

    public partial class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (value == m_Enabled) return;
                bool was = isActiveAndEnabled;
                m_Enabled = value;
                if (was != isActiveAndEnabled && gameObject.awoken && !Runtime.loading) Runtime.EnableChanged(this, !was);
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, startDone;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine) => Runtime.coroutines.Where(c => c.Runs(routine)).ToList().ForEach(c => c.Stop());
        public void StopAllCoroutines() => Runtime.coroutines.Where(c => c.owner == this).ToList().ForEach(c => c.Stop());
        public void Invoke(string methodName, float time) => Runtime.invokes.Add(new Runtime.Invocation { owner = this, method = methodName, due = Time.time + time });
        public void CancelInvoke(string methodName) => Runtime.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public void CancelInvoke() => Runtime.invokes.RemoveAll(i => i.owner == this);
        public bool IsInvoking(string methodName) => Runtime.invokes.Any(i => i.owner == this && i.method == methodName);
    }
}
