// Stand-in for MeshCombineStudio's MeshCombiner: no meshes are combined here; it only exists to be linked to.
namespace MeshCombineStudio
{
    public class MeshCombiner : UnityEngine.MonoBehaviour
    {
    }
}
