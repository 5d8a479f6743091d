// Stand-in for Unity's UnityEngine.RectTransform (written from the game's calls). Unity's is the object's Transform;
// here the object keeps its plain Transform and this component moves it.
namespace UnityEngine
{
    public class RectTransform : Component
    {
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public Vector2 anchoredPosition
        {
            get { return transform.localPosition; }
            set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
        }
    }
}
