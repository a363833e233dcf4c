// Stand-in for Unity's player loop: the scene's objects, the lifecycle messages, coroutines,
// Invoke timers and the end-of-frame destroys, run one frame at a time by the host (UnityHost).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the scene one frame per Frame call, in this order: pending Starts, FixedUpdate, Update,
    /// resumed coroutines, due Invokes, LateUpdate, OnGUI, end-of-frame coroutines, then due
    /// Destroys. Messages are found by reflection and cached per type and name. Each one goes
    /// through Send, which logs an exception from the message and carries on. Nothing is rendered,
    /// so WaitForEndOfFrame resumes right after OnGUI.
    /// </summary>
    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int frameSet;
        internal bool done;

        internal bool Runs(IEnumerator routine) => stack.Contains(routine);

        internal void Stop()
        {
            done = true;
            Runtime.coroutines.Remove(this);
        }
    }

    internal static class Runtime
    {
        internal class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        internal static bool loading;
        internal static int pendingIO;
        internal static int frame;
        static bool endOfFrame;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (GameObject g in objects.ToList())
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects = new List<GameObject>();
            coroutines = new List<Coroutine>();
            invokes = new List<Invocation>();
            destroys = new List<KeyValuePair<Object, float>>();
            frame = 0;
        }

        // Any access, declared on the class or a base; with parameters only when asked (SendMessage).
        internal static MethodInfo FindMessage(Type type, string name, bool anyParameters = false)
        {
            if (messages.TryGetValue((type, name + anyParameters), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && (m.GetParameters().Length == 0 || anyParameters && m.GetParameters().Length == 1))
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            }
            return messages[(type, name + anyParameters)] = found;
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static object Send(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMessage(b.GetType(), name);
            return m == null ? null : Call(b, m);
        }

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.awoken || !c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Send(b, "Awake");
            if (b.isActiveAndEnabled) Send(b, "OnEnable");
        }

        internal static void WakeAll(IEnumerable<GameObject> gameObjects)
        {
            foreach (GameObject g in gameObjects.ToList())
            {
                g.awoken = true;
                foreach (Component c in g.components.ToList()) Wake(c);
            }
        }

        internal static void EnableChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour m) || !m.awoken) return;
            Send(m, enabled ? "OnEnable" : "OnDisable");
        }

        internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject root)
        {
            var states = new List<KeyValuePair<GameObject, bool>>();
            Collect(root.transform, states);
            return states;
        }

        static void Collect(Transform t, List<KeyValuePair<GameObject, bool>> states)
        {
            states.Add(new KeyValuePair<GameObject, bool>(t.gameObject, t.gameObject.activeInHierarchy));
            foreach (Transform c in t.children) Collect(c, states);
        }

        // SetActive and reparenting: OnEnable/OnDisable (and a first Awake) where the state changed;
        // an object switched off loses its coroutines.
        internal static void ApplyActiveChanges(List<KeyValuePair<GameObject, bool>> before)
        {
            if (loading) return;
            foreach (var pair in before)
            {
                GameObject g = pair.Key;
                if (!g.awoken || g.activeInHierarchy == pair.Value) continue;
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (g.activeInHierarchy)
                    {
                        if (!b.awoken) Wake(b);
                        else if (b.enabled) Send(b, "OnEnable");
                    }
                    else
                    {
                        if (b.awoken && b.enabled) Send(b, "OnDisable");
                        coroutines.Where(c => c.owner == b).ToList().ForEach(c => c.Stop());
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float time) => destroys.Add(new KeyValuePair<Object, float>(obj, time));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToList()) DestroyComponent(c);
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                g.destroyed = true;
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                if (c is Transform) DestroyNow(c.gameObject);
                else DestroyComponent(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b && b.awoken)
            {
                if (b.isActiveAndEnabled) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            if (!(c is Transform)) c.gameObject.components.Remove(c);
            c.destroyed = true;
            coroutines.RemoveAll(r => r.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine until its next wait.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (!co.owner)
                {
                    co.Stop();
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                    co.stack.Push(top);
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.Stop();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = y;
                co.frameSet = frame;
                co.resumeAt = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                if (endOfFrame && y is WaitForEndOfFrame) co.frameSet = frame + 1;
                return;
            }
        }

        static bool Ready(Coroutine co, bool atEndOfFrame)
        {
            object y = co.waitingFor;
            if (y is WaitForEndOfFrame) return atEndOfFrame && co.frameSet <= frame;
            if (atEndOfFrame) return false;
            if (y is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
            if (y is Coroutine other) return other.done;
            if (y is WWW www) return www.isDone;
            return co.frameSet < frame;
        }

        static void ResumeCoroutines(bool atEndOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.done && Ready(co, atEndOfFrame)) Step(co);
            }
        }

        // Checked as the pass reaches each one, so a script switched off earlier in it is skipped.
        static IEnumerable<MonoBehaviour> Live() => objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList())
            .Where(b => b && b.awoken && b.isActiveAndEnabled);

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Live().Where(b => b.startDone)) Send(b, message);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Live().Where(b => !b.startDone))
            {
                b.startDone = true;
                if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
        }

        internal static void Frame()
        {
            frame++;
            Time.Advance();
            Input.BeginFrame();
            RunStarts();
            // FixedUpdate is sent exactly once per frame here, whatever time has passed, while
            // Unity runs it on its fixed timestep, so zero or several times in one frame.
            Each("FixedUpdate");
            RunStarts();
            Each("Update");
            ResumeCoroutines(false);
            foreach (Invocation i in invokes.Where(i => i.due <= Time.time + 1e-5f).OrderBy(i => i.due).ToList())
            {
                invokes.Remove(i);
                if (i.owner) Send(i.owner, i.method);
            }
            Each("LateUpdate");
            // OnGUI is sent once per frame here, while Unity sends it once per GUI event, so at
            // least a layout and a repaint pass each frame.
            Each("OnGUI");
            endOfFrame = true;
            ResumeCoroutines(true);
            endOfFrame = false;
            foreach (var d in destroys.Where(d => d.Value <= Time.time + 1e-5f).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }
    }
}
