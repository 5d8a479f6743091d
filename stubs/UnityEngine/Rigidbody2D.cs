// Stand-in for Unity's UnityEngine.Rigidbody2D (written from the game's calls): moved by Physics2D.Step.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public bool isKinematic;
        Vector2 force;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void AddForce(Vector2 f) { force += f; }

        // The physics step: forces and drag change the velocity; Physics2D then moves the body (in one or more sub-steps).
        internal Vector2 Integrate(float dt)
        {
            if (isKinematic) { force = Vector2.zero; return Vector2.zero; }
            velocity = (velocity + force * dt) * (1f / (1f + dt * drag));
            force = Vector2.zero;
            return velocity;
        }
    }
}
