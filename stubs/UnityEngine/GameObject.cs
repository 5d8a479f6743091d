// Stand-in for Unity's UnityEngine.GameObject (written from the game's calls).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool _active = true, prefab, dontDestroy;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            _name = name;
            transform = (Transform)Engine.create(typeof(Transform), this);
            comps.Add(transform);
            Engine.all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here, where Unity rejects a tag that the project does
        /// not define.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && (transform._parent == null || transform._parent._go.activeInHierarchy);
        internal bool isAsset => transform.root._go.prefab;

        public void SetActive(bool value)
        {
            if (_active == value) return;
            _active = value;
            Engine.sync(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            var c = Engine.create(componentType, this);
            comps.Add(c);
            Engine.sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in comps) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in comps) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = GetComponentsInChildren<T>(includeInactive);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) collect(l, includeInactive);
            return l.ToArray();
        }
        void collect<T>(List<T> l, bool includeInactive)
        {
            foreach (var c in comps) if (c is T t) l.Add(t);
            foreach (var ch in transform.children) if (includeInactive || ch._go._active) ch._go.collect(l, includeInactive);
        }

        public static GameObject Find(string name) => Engine.all.Find(g => !g.destroyed && g._name == name && !g.isAsset && g.activeInHierarchy);

        // Calls the method by name (private too, 0 or 1 parameter) on every component.
        public void SendMessage(string methodName, object value = null)
        {
            // No error is logged when no component has the method, unlike Unity's default
            // RequireReceiver option, which reports a missing receiver.
            foreach (var c in comps.ToArray()) if (!c.destroyed) Engine.send(c, methodName, value);
        }
    }
}
