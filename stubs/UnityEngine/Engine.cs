// Stand-in for Unity's player loop (engine side, called by the host): frames, messages, end-of-frame destroys, scene loads.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static bool quit;
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static GameObject constructing;
        static readonly List<Action> frameEnd = new List<Action>();
        static readonly Dictionary<(Type, string), (MethodInfo, int)> methods = new Dictionary<(Type, string), (MethodInfo, int)>();
        static bool inFrame, quitSent;
        static readonly List<Component> pending = new List<Component>();

        // While a scene loads its objects are live but not awoken; FinishLoading wakes them in the script execution order.
        public static bool loading;

        public static void FinishLoading()
        {
            loading = false;
            var list = new List<Component>(pending);
            pending.Clear();
            foreach (var c in System.Linq.Enumerable.OrderBy(list, rank)) sync(c);
        }

        // The project's script execution order: behaviours of the late types run last, and those of the early types
        // first, in that order, in every pass.
        public static Type[] early = new Type[0], late = new Type[0];

        static readonly Dictionary<Type, int> ranks = new Dictionary<Type, int>();

        static int rank(Component c)
        {
            Type type = c.GetType();
            if (!ranks.TryGetValue(type, out int r))
            {
                int i = Array.FindIndex(early, t => t.IsAssignableFrom(type));
                // Only one pass holds all the late types, so unlike Unity, where each script has
                // its own order value, late behaviours run among themselves in object order; a
                // type that matches both lists counts as late. With early {A, B} and late {C}, A
                // gets 0, B gets 1, every other type 2 and C gets 3.
                ranks[type] = r = Array.Exists(late, t => t.IsAssignableFrom(type)) ? early.Length + 1 : i >= 0 ? i : early.Length;
            }
            return r;
        }

        internal sealed class Invocation { internal MonoBehaviour target; internal string method; internal float due, repeat; }

        public static IEnumerable<GameObject> AllGameObjects => all.FindAll(g => !g.destroyed && !g.isAsset);

        public static GameObject NewPrefab(string name) => new GameObject(name) { prefab = true };

        public static void RunFrame()
        {
            inFrame = true;
            Time.advance();
            each(null);
            while (Time.nextFixedStep())
            {
                each("FixedUpdate");
                try { Physics2D.Step(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
            }
            each("Update");
            runInvokes();
            each("LateUpdate");
            GUI.BeginPass();
            each("OnGUI");
            GUI.EndPass();
            runDestroys();
            inFrame = false;
            while (frameEnd.Count > 0) { var a = frameEnd[0]; frameEnd.RemoveAt(0); a(); }
            Input.EndFrame();
        }

        // The live components of each pass, in object order, rebuilt when components come or go (or the order
        // changes); those made during a pass join from the next pass on.
        internal static int version;
        static int builtVersion = -1;
        static Type[] builtEarly, builtLate;
        static List<Component>[] passes = new List<Component>[0];
        static List<Component> physical = new List<Component>();
        static readonly Dictionary<string, List<Component>[]> byMessage = new Dictionary<string, List<Component>[]>();

        static void each(string message)
        {
            for (int pass = 0; pass <= early.Length + 1; pass++) each(message, pass);
        }

        static void each(string message, int pass)
        {
            refresh();
            var list = message == null ? passes[pass] : receivers(message)[pass];
            for (int i = 0; i < list.Count; i++)
            {
                var c = list[i];
                if (c.destroyed || !c.onEnabled) continue;
                if (!c.started) { c.started = true; send(c, "Start"); }
                if (message != null && c.onEnabled) send(c, message);
            }
        }

        // Every component of the live objects but their transforms, in pass order.
        internal static IEnumerable<Component> Live()
        {
            refresh();
            foreach (var list in passes)
                for (int i = 0; i < list.Count; i++)
                    if (!list[i].destroyed) yield return list[i];
        }

        // Each pass's components that have the message or have yet to start (one without it is only started).
        static List<Component>[] receivers(string name)
        {
            if (!byMessage.TryGetValue(name, out var lists))
                byMessage[name] = lists = Array.ConvertAll(passes, l => l.FindAll(c => !c.started || lookup(c.GetType(), name).Item1 != null));
            return lists;
        }

        // The rigid bodies and colliders among them (the physics steps several times a frame at a raised time scale).
        internal static List<Component> LivePhysical()
        {
            refresh();
            return physical;
        }

        // Rebuilds the passes when components came or went, or the order changed.
        static void refresh()
        {
            if (builtVersion != version || builtEarly != early || builtLate != late) rebuild();
        }

        static void rebuild()
        {
            if (builtEarly != early || builtLate != late) ranks.Clear();
            builtVersion = version; builtEarly = early; builtLate = late;
            passes = new List<Component>[early.Length + 2];
            for (int p = 0; p < passes.Length; p++) passes[p] = new List<Component>();
            foreach (var go in all)
                if (!go.destroyed && !go.isAsset)
                    foreach (var c in go.comps)
                        if (!(c is Transform)) passes[rank(c)].Add(c);
            byMessage.Clear();
            physical = new List<Component>();
            foreach (var list in passes) physical.AddRange(list.FindAll(c => c is Rigidbody2D || c is Collider2D));
        }

        static void runInvokes()
        {
            foreach (var v in invokes.FindAll(v => v.due <= Time.time))
            {
                if (!invokes.Contains(v)) continue;
                if (v.repeat > 0) v.due += v.repeat; else invokes.Remove(v);
                if (!v.target.destroyed) send(v.target, v.method);
                else invokes.Remove(v);
            }
        }

        static void runDestroys()
        {
            List<(Object obj, float due)> due;
            while ((due = destroyQueue.FindAll(d => d.due <= Time.time)).Count > 0)
            {
                destroyQueue.RemoveAll(d => d.due <= Time.time);
                foreach (var d in due) destroyNow(d.obj);
            }
            all.RemoveAll(g => g.destroyed);
        }

        internal static void destroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here, where Unity logs an error instead.
            if (o.destroyed || o is Transform) return;
            version++;
            if (o is GameObject go)
            {
                var tree = new List<Component>();
                collect(go, tree);
                foreach (var c in tree) if (c.onEnabled) { c.onEnabled = false; send(c, "OnDisable"); }
                foreach (var c in tree) if (c.awoken) send(c, "OnDestroy");
                foreach (var c in tree) c.destroyed = c._go.destroyed = true;
                go.transform._parent?.children.Remove(go.transform);
                return;
            }
            if (o is Component k)
            {
                if (k.onEnabled) { k.onEnabled = false; send(k, "OnDisable"); }
                if (k.awoken) send(k, "OnDestroy");
                k._go.comps.Remove(k);
            }
            o.destroyed = true;
        }

        static void collect(GameObject go, List<Component> l)
        {
            l.AddRange(go.comps);
            foreach (var t in go.transform.children) collect(t._go, l);
        }

        internal static Component create(Type type, GameObject go)
        {
            var prev = constructing;
            constructing = go;
            version++;
            try { var c = (Component)Activator.CreateInstance(type, true); c._go = go; return c; }
            finally { constructing = prev; }
        }

        // Brings Awake/OnEnable/OnDisable in line with the object's activity and the behaviour's enabled flag.
        internal static void sync(GameObject go)
        {
            if (go.destroyed || go.isAsset) return;
            foreach (var c in go.comps.ToArray()) sync(c);
            foreach (var t in go.transform.children.ToArray()) sync(t._go);
        }

        internal static void sync(Component c)
        {
            var go = c._go;
            if (c.destroyed || c is Transform || go.isAsset || !go.comps.Contains(c)) return;
            if (loading) { if (!pending.Contains(c)) pending.Add(c); return; }
            if (!c.awoken && go.activeInHierarchy) { c.awoken = true; send(c, "Awake"); }
            bool on = !c.destroyed && go.activeInHierarchy && (!(c is Behaviour b) || b._enabled);
            if (on != c.onEnabled) { c.onEnabled = on; send(c, on ? "OnEnable" : "OnDisable"); }
        }

        // Unity finds messages by name on the most derived class that declares one, private ones too.
        static (MethodInfo, int) lookup(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m.Item1 == null && t != null && t != typeof(Component); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && !mi.ContainsGenericParameters && mi.GetParameters().Length <= 1) { m = (mi, mi.GetParameters().Length); break; }
                methods[(type, name)] = m;
            }
            return m;
        }

        internal static void send(Component c, string name, object arg = null)
        {
            var m = lookup(c.GetType(), name);
            if (m.Item1 == null) return;
            try { m.Item1.Invoke(c, m.Item2 == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
        }

        internal static void atFrameEnd(Action a)
        {
            if (inFrame) frameEnd.Add(a); else a();
        }

        internal static void loadScene(Action builder)
        {
            foreach (var go in all.ToArray())
                if (!go.destroyed && go.transform._parent == null && !go.prefab && !go.dontDestroy) destroyNow(go);
            all.RemoveAll(g => g.destroyed);
            loading = true;
            builder();
            if (loading) FinishLoading();
        }

        internal static void applicationQuit()
        {
            quit = true;
            atFrameEnd(() =>
            {
                if (quitSent) return;
                quitSent = true;
                foreach (var go in AllGameObjects) foreach (var c in go.comps.ToArray()) if (c.awoken && !c.destroyed) send(c, "OnApplicationQuit");
            });
        }

        public static void Reset()
        {
            foreach (var go in all.ToArray()) if (go.transform._parent == null) destroyNow(go);
            all.Clear(); destroyQueue.Clear(); invokes.Clear(); frameEnd.Clear(); pending.Clear();
            quit = quitSent = inFrame = loading = false;
            Time.reset();
            Input.reset();
            GUI.reset();
            Application.reset();
            PlayerPrefs.reload();
            SceneManagement.SceneManager.reset();
        }
    }
}
