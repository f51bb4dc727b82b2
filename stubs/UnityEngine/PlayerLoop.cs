// Stand-in for Unity's player loop: the frame the host runs with Application.RunFrame, with
// Start, triggers, Update, coroutines, Invoke timers, LateUpdate, destroys, end of frame and
// scene loads in the engine's order; and Time, coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double scaled, unscaled;
        public static float time { get { return (float)scaled; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get { return (float)unscaled; } }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get { return (float)(scaled - PlayerLoop.levelLoadTime); } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    /// <summary>
    /// Here this derives from YieldInstruction, whereas in Unity WaitForSecondsRealtime is a
    /// CustomYieldInstruction.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction { internal float seconds; public WaitForSecondsRealtime(float time) { seconds = time; } }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    static class PlayerLoop
    {
        internal class Timer { public MonoBehaviour owner; public string method; public float at; }
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
        internal static double levelLoadTime;
        internal static string pendingScene;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Method(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            return methods[key] = m;
        }

        internal static void Send(Component target, string message, object arg = null)
        {
            var m = Method(target.GetType(), message);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToArray()) if (c is MonoBehaviour b && b.running) Send(c, message, arg);
        }

        internal static void Sync(Component c)
        {
            var b = c as Behaviour;
            if (b == null || c.destroyed) return;
            if (!c.gameObject.activeInHierarchy)
            {
                if (b.running) { b.running = false; Send(b, "OnDisable"); }
                return;
            }
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            bool want = b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;
            if (want && !b.running) { b.running = true; Send(b, "OnEnable"); }
            else if (!want && b.running) { b.running = false; Send(b, "OnDisable"); }
        }

        static IEnumerable<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (var c in go.components) if (c is Behaviour b && b.running) list.Add(b);
            return list;
        }

        /// <summary>
        /// The frame never sends FixedUpdate, which Unity calls in fixedDeltaTime steps before
        /// Update. dt is also used as given, with no cap like Unity's Time.maximumDeltaTime.
        /// </summary>
        internal static void RunFrame(float dt)
        {
            Input.BeginFrame();
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaled += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.scaled += Time.deltaTime;

            foreach (var b in Behaviours()) if (b.running && !b.started) { b.started = true; Send(b, "Start"); }
            Physics.SendTriggers();
            foreach (var b in Behaviours()) if (b.running && b.started) Send(b, "Update");
            ResumeCoroutines(false);
            foreach (var t in invokes.ToArray())
            {
                if (t.at > Time.time || !invokes.Contains(t)) continue;
                invokes.Remove(t);
                if (t.owner && t.owner.running) Send(t.owner, t.method);
            }
            foreach (var b in Behaviours()) if (b.running && b.started) Send(b, "LateUpdate");

            // Objects are destroyed before rendering, so before the end-of-frame resumptions.
            foreach (var d in delayedDestroys.ToArray())
                if (d.Key <= Time.time) { delayedDestroys.Remove(d); Object.Destroy(d.Value); }
            while (pendingDestroys.Count > 0)
            {
                var batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            ResumeCoroutines(true);
            if (pendingScene != null) SceneManagement.SceneManager.Load();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines) if (co.owner == owner && (routine == null || co.routine == routine)) co.done = true;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.done = true; return; }
            object y = co.routine.Current;
            co.frame = Time.frameCount;
            if (y is IEnumerator) y = StartCoroutine(co.owner, (IEnumerator)y);
            co.wait = y;
            if (y is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)y).seconds;
            if (y is WaitForSecondsRealtime) co.until = Time.unscaledTime + ((WaitForSecondsRealtime)y).seconds;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.until;
            if (w is WaitForSecondsRealtime) return Time.unscaledTime >= co.until;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return co.frame < Time.frameCount;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyNow(c);
                go.destroyed = true;
                if (go.transform.parentRaw != null) go.transform.parentRaw.children.Remove(go.transform);
                GameObject.all.Remove(go);
                return;
            }
            var b = obj as Behaviour;
            if (b != null)
            {
                if (b.running) { b.running = false; Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
            }
            obj.destroyed = true;
            var comp = obj as Component;
            if (comp != null && !(comp is Transform)) comp.gameObject.components.Remove(comp);
        }
    }
}
