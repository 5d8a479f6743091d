// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour (written from the game's calls).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _go;
        internal bool awoken, started, onEnabled;

        public Component() { _go = Engine.constructing; }

        public GameObject gameObject => _go;
        public Transform transform => _go.transform;
        public string tag { get => _go.tag; set => _go.tag = value; }
        public T GetComponent<T>() => _go.GetComponent<T>();
        public Component GetComponent(Type type) => _go.GetComponent(type);
        public T[] GetComponents<T>() => _go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; if (_go != null) Engine.sync(this); }
        }
    }
}
