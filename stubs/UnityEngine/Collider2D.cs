// Stand-in for Unity's UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D, PhysicsMaterial2D and Collision2D
// (written from the game's calls): axis-aligned shapes scaled by the transform, tested by Physics2D.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal Vector2 worldCenter
        {
            get
            {
                // The offset is scaled but not rotated, unlike Unity, which applies the full
                // transform.
                Vector3 s = transform.lossyScale, p = transform.position;
                return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y);
            }
        }

        internal virtual Vector2 extents { get { return Vector2.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector2 c = worldCenter, e = extents;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(e.x * 2f, e.y * 2f, 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 extents
        {
            // Rotation is ignored, so a turned box keeps its unrotated bounds, where Unity's
            // bounds enclose the rotated box.
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }

        internal override Vector2 extents { get { float r = worldRadius; return new Vector2(r, r); } }
    }

    public class PhysicsMaterial2D : Object
    {
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }
}
