// Stand-in for Unity's UnityEngine.UI.InputField (written from the game's calls). Submit(text) is for the host:
// it types the text and ends the edit as the player pressing Enter would.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : MonoBehaviour
    {
        public class SubmitEvent : UnityEvent<string> { }

        public string text = "";
        public SubmitEvent onEndEdit = new SubmitEvent();

        public bool isFocused { get { return EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject; } }

        public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }

        public void ActivateInputField() { Select(); }

        public void MoveTextEnd(bool shift) { }

        public void Submit(string value)
        {
            text = value;
            onEndEdit.Invoke(value);
        }
    }
}
