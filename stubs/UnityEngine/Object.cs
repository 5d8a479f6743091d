// Stand-in for Unity's UnityEngine.Object (written from the game's calls): fake-null, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string _name = "";
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c._go?._name : _name; }
            set { if (this is Component c) c._go._name = value; else _name = value; }
        }

        static bool dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !dead(o);
        public static bool operator ==(Object a, Object b) => dead(a) || dead(b) ? dead(a) && dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object b ? this == b : o == null && destroyed;
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!dead(obj)) Engine.destroyQueue.Add((obj, Time.time + t)); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._go;
            if (go != null) go.transform.root._go.dontDestroy = true;
        }

        public static Object Instantiate(Object original) => clone(original, false, default, default);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => clone(original, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)clone(original, false, default, default);

        static Object clone(Object original, bool place, Vector3 pos, Quaternion rot)
        {
            if (dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var src = original as GameObject ?? (original as Component)?._go;
            if (src == null)
            {
                var o = (Object)original.MemberwiseClone();
                copyFields(original, o, original.GetType(), map, 0);
                o._name = original._name + "(Clone)";
                return o;
            }
            var pairs = new List<(Component, Component)>();
            var root = cloneTree(src, map, pairs);
            foreach (var (s, d) in pairs) copyFields(s, d, s.GetType(), map, 0);
            root._name = src._name + "(Clone)";
            root.transform.localRotation = place ? rot : src.transform.rotation;
            root.transform.localPosition = place ? pos : src.transform.position;
            Engine.sync(root);
            return (Object)map[original];
        }

        static GameObject cloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src._name) { tag = src.tag, layer = src.layer };
            go._active = src._active;
            Transform st = src.transform, t = go.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[src] = go; map[st] = t;
            foreach (var c in src.comps)
            {
                if (c is Transform) continue;
                var d = Engine.create(c.GetType(), go);
                if (c is Behaviour b) ((Behaviour)d)._enabled = b._enabled;
                go.comps.Add(d); map[c] = d; pairs.Add((c, d));
            }
            foreach (var ch in st.children)
            {
                var cg = cloneTree(ch._go, map, pairs);
                cg.transform._parent = t; t.children.Add(cg.transform);
            }
            return go;
        }

        // Unity's rules for the game's classes (public or [SerializeField], [Serializable] classes by value); stand-in classes copy
        // every field. Both: references into the clone's hierarchy are remapped, arrays and List<T> copied, other engine objects
        // shared; delegates, dictionaries and sets are not serialized by Unity, so the clone keeps its own.
        static readonly object skip = new object();
        static void copyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (; type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                bool stub = type.Assembly == typeof(Object).Assembly;
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var v = copyValue(f.GetValue(src), map, stub, depth);
                    if (v != skip) f.SetValue(dst, v);
                }
            }
        }

        static object copyValue(object v, Dictionary<object, object> map, bool stub, int depth)
        {
            // Unity gives a null field of a [Serializable] class a new instance in the clone,
            // while here null stays null.
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (v is Array a)
            {
                if (a.Rank > 1) return stub ? a.Clone() : skip;
                var r = (Array)a.Clone();
                if (!t.GetElementType().IsValueType)
                    for (int i = 0; i < a.Length; i++) { var e = copyValue(a.GetValue(i), map, stub, depth + 1); if (e != skip) r.SetValue(e, i); }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) { var c = copyValue(e, map, stub, depth + 1); l.Add(c == skip ? e : c); }
                return l;
            }
            if (v is Delegate || t.Assembly.GetName().Name.StartsWith("System")) return skip;
            if (stub) return v;
            // Unity serializes by the field's declared type, so it drops fields typed as an
            // interface or as object and cuts a derived instance down to its base class, while
            // here the value's runtime type is copied whole.
            if (depth > 7 || !t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(Object).Assembly) return skip;
            var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            copyFields(v, n, t, map, depth + 1);
            return n;
        }
    }
}
