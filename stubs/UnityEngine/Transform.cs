// Stand-in for Unity's UnityEngine.Transform (written from the game's calls).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform() { }

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 position
        {
            // Unity applies the parent's full matrix, and going through lossyScale gives the same
            // only while no ancestor pairs non-uniform scale with a rotation below it.
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition);
            set => localPosition = _parent == null ? value : div(Quaternion.Inverse(_parent.rotation) * (value - _parent.position), _parent.lossyScale);
        }
        static Vector3 div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// Out of range, Unity throws UnityException ("Transform child out of bounds"), while here
        /// the List throws ArgumentOutOfRangeException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot; position = pos;
                localScale = p == null ? scale : div(scale, p.lossyScale);
            }
            Engine.sync(_go);
        }

        public Transform Find(string name)
        {
            var t = this;
            foreach (var part in name.Split('/')) if ((t = t.children.Find(c => c._go._name == part)) == null) return null;
            return t;
        }
        public Transform FindChild(string name) => Find(name);
    }
}
