// Stand-in for Unity's UnityEngine.Physics, RaycastHit, Collider and BoxCollider (written from the game's calls):
// rays against axis-aligned BoxColliders scaled by their transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;

        /// <summary>
        /// Rotation is ignored, so the box stays axis-aligned. Unity's BoxCollider turns with its
        /// transform.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, p = transform.position;
                return new Bounds(new Vector3(p.x + center.x * s.x, p.y + center.y * s.y, p.z + center.z * s.z),
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// The hits are sorted nearest first here. Unity's Physics.RaycastAll returns them in no
        /// set order.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = Physics2D.DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    float t;
                    if (c.enabled && c.bounds.IntersectRay(ray, out t) && t <= maxDistance)
                        hits.Add(new RaycastHit { collider = c, point = ray.GetPoint(t), distance = t });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }
}
