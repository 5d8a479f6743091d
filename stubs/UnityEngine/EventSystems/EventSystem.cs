// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (written from the game's calls): holds the selected object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        void OnEnable() { current = this; }

        void OnDisable() { if (current == this) current = null; }
    }
}
