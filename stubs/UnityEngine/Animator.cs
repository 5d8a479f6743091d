// Stand-in for Unity's UnityEngine.Animator and RuntimeAnimatorController (written from the game's calls):
// the animator keeps its parameters, nothing plays; a trigger whose clip ends in an animation event calls that event's
// method at once (clipEvents, which the controller asset would hold).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1;
        public readonly Dictionary<string, string> clipEvents = new Dictionary<string, string>();

        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (clipEvents.TryGetValue(name, out string method)) gameObject.SendMessage(method);
        }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
    }

    public class RuntimeAnimatorController : Object
    {
    }
}
