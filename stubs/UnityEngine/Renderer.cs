// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter and TextMesh
// (written from the game's calls): property bags, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public Material material
        {
            // This returns the shared material itself. On first access, Unity's getter clones the
            // shared material into an instance for this renderer.
            get { return sharedMaterial ?? (sharedMaterial = new Material()); }
            set { sharedMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices, normals;
        public int[] triangles;
        public Vector2[] uv;
        public Color32[] colors32;
    }
}
