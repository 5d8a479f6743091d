// Stand-in for Unity's UnityEngine.MonoBehaviour (written from the game's calls).
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        public void CancelInvoke() => Engine.invokes.RemoveAll(v => ReferenceEquals(v.target, this));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(v => ReferenceEquals(v.target, this) && v.method == methodName);
    }
}
