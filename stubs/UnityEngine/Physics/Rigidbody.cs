// Stand-ins for Unity's Rigidbody (keeps its settings; a non-kinematic body moves by its velocity each fixed
// step in Physics.Step; no gravity or collision response), Collision, RaycastHit and QueryTriggerInteraction.
namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
    }

    // What OnCollisionEnter/Exit receive: the other collider.
    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore
    }
}
