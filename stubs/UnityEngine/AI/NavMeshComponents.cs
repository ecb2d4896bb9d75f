// Stand-ins for Unity's NavMeshObstacle, OffMeshLink, NavMeshLink and NavMeshSurface: plain holders of their
// settings (nothing is baked or carved).
namespace UnityEngine.AI
{
    public class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public Vector3 size = Vector3.one;
    }

    public class OffMeshLink : Behaviour
    {
        public bool activated = true;
        public Transform startTransform;
        public Transform endTransform;
    }

    public class NavMeshLink : MonoBehaviour
    {
    }

    public class NavMeshSurface : MonoBehaviour
    {
    }
}
