// Stand-in for Unity's UnityEngine.Animator and RuntimeAnimatorController (written from the game's calls):
// the animator keeps its parameters, nothing plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public float speed = 1;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
    }

    public class RuntimeAnimatorController : Object
    {
    }
}
