// Stand-in for Unity's UnityEngine.Camera: a plain orthographic screen<->world mapping, nothing drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, depth;
        public Color backgroundColor = Color.black;

        static Camera last;
        static bool IsMain(Camera c) => c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera";
        public static Camera main
        {
            get
            {
                if (IsMain(last)) return last;
                foreach (GameObject go in Engine.AllGameObjects)
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (IsMain(c)) return last = c;
                return null;
            }
        }
        // Only set while a camera renders, which never happens here.
        public static Camera current => null;

        float scale => 2f * orthographicSize / Screen.height;
        Vector3 half => new Vector3(Screen.width / 2f, Screen.height / 2f);

        /// <summary>
        /// Camera rotation and viewport rect are ignored here, unlike Unity, which maps through the
        /// full view and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 d = p - transform.position; return new Vector3(d.x / scale + half.x, d.y / scale + half.y, d.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { Vector3 c = transform.position; return new Vector3(c.x + (p.x - half.x) * scale, c.y + (p.y - half.y) * scale, c.z + p.z); }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
    }
}
