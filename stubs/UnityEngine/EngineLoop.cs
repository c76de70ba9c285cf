// Stand-in for the Unity engine (UnityEngine): the player loop. Tests and the example step frames with Step or Run;
// each frame advances Time by FrameTime, so nothing depends on the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Seconds that one frame advances Time.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, Invoke calls, then the destroys of the frame.</summary>
        public static void Step()
        {
            BeforeFrame();
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            Time.frameCount++;
            var live = behaviours.ToList();
            foreach (var b in live)
            {
                if (!b.isActiveAndEnabled || b.destroyed) continue;
                if (!b.started)
                {
                    b.started = true;
                    if (Call(b, "Start") is IEnumerator e) b.StartCoroutine(e);
                }
                if (b.isActiveAndEnabled) Call(b, "Update");
            }
            foreach (var b in live)
                foreach (var c in b.coroutines.ToList()) c.Tick();
            foreach (var b in live)
                if (b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            foreach (var b in live)
            {
                if (b.destroyed) continue;
                foreach (var inv in b.invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
                {
                    b.invokes.Remove(inv);
                    if (inv.repeat >= 0) b.invokes.Add((inv.method, inv.at + Math.Max(inv.repeat, FrameTime), inv.repeat));
                    Call(b, inv.method);
                }
            }
            foreach (var d in toDestroy.Where(d => d.at <= Time.time + 1e-4f).ToList())
            {
                toDestroy.Remove(d);
                DestroyNow(d.obj);
            }
        }

        /// <summary>Other parts may pace the frame (e.g. wait a frame's real time for a pending web request).</summary>
        static partial void BeforeFrame();

        /// <summary>Steps frames until the given game seconds have passed.</summary>
        public static void Run(float seconds)
        {
            var end = Time.time + seconds - 1e-4f;
            do Step(); while (Time.time < end);
        }

        /// <summary>Steps frames until the condition holds or the game seconds run out; answers whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30)
        {
            var end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                Step();
            }
            return true;
        }

        /// <summary>Destroys every object and starts time again from zero (a fresh player).</summary>
        public static void Reset()
        {
            // An OnDisable/OnDestroy may create an object (a singleton's Instance); it goes in the next pass.
            for (int pass = 0; pass < 3 && roots.Count > 0; pass++)
                foreach (var r in roots.ToList()) DestroyNow(r);
            roots.Clear();
            behaviours.Clear();
            toDestroy.Clear();
            Time.time = 0;
            Time.frameCount = 0;
        }

        public static IEnumerable<GameObject> Roots => roots.ToList();

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }

        internal static IEnumerable<Component> AllComponents() => AllObjects().SelectMany(g => g.components).ToList();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }

        static object Call(Component c, string message)
        {
            var m = FindMethod(c.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (!c.gameObject.activeInHierarchy) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) { b.onEnabled = true; Call(b, "OnEnable"); }
        }

        internal static void ResetState(MonoBehaviour b)
        {
            b.coroutines = new List<Coroutine>();
            b.invokes = new List<(string, float, float)>();
            b.awoken = b.started = b.onEnabled = false;
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.components.ToList())
            {
                if (!(c is MonoBehaviour b) || b.destroyed) continue;
                if (active)
                {
                    if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
                    if (b.enabled && !b.onEnabled && go.activeInHierarchy) { b.onEnabled = true; Call(b, "OnEnable"); }
                }
                else
                {
                    foreach (var co in b.coroutines.ToList()) co.Stop();
                    if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, active);
        }

        /// <summary>
        /// OnEnable runs here even when the GameObject is inactive or Awake has not run, unlike
        /// Unity, which waits until the object is active.
        /// </summary>
        internal static void SetEnabled(Behaviour c, bool value)
        {
            if (!(c is MonoBehaviour b)) return;
            if (value && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
            else if (!value && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
        }

        internal static void QueueDestroy(Object obj, float delay = 0)
        {
            if (!ReferenceEquals(obj, null)) toDestroy.Add((obj, Time.time + delay));
        }

        /// <summary>
        /// A Transform passed here destroys its whole GameObject, whereas Unity refuses to destroy
        /// a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.Skip(1).Reverse().ToList()) DestroyComponent(c);
                if (go.transform.parentInternal != null) go.transform.parentInternal.children.Remove(go.transform);
                roots.Remove(go);
                go.transform.destroyed = true;
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                foreach (var co in b.coroutines.ToList()) co.Stop();
                if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }
    }

    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
    }

    /// <summary>A running coroutine: nested IEnumerators run inside it, a Coroutine yielded is waited for.</summary>
    public sealed partial class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        float _resumeAt;
        object _waitingOn;
        int _lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        public bool IsDone { get; private set; }

        internal void Stop()
        {
            IsDone = true;
            _owner.coroutines.Remove(this);
        }

        internal void Tick()
        {
            if (IsDone || _lastFrame == Time.frameCount || Time.time + 1e-4f < _resumeAt) return;
            if (_waitingOn is Coroutine c && !c.IsDone) return;
            if (_waitingOn is AsyncOperation op && !op.isDone) return;
            Step();
        }

        internal void Step()
        {
            _lastFrame = Time.frameCount;
            _waitingOn = null;
            while (!IsDone)
            {
                var top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds w: _resumeAt = Time.time + w.seconds; return;
                    case Coroutine co:
                        if (co.IsDone) continue;
                        _waitingOn = co; return;
                    case AsyncOperation op:
                        if (op.isDone) return;
                        _waitingOn = op; return;
                    case IEnumerator nested: _stack.Push(nested); continue;
                    default: return;
                }
            }
        }
    }
}
