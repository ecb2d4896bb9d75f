using UnityEngine;

namespace MeshCombineStudio
{
    /// <summary>
    /// Holds a mesh combiner and the LOD group it refers to.
    /// </summary>
    public class DisabledLODGroup : MonoBehaviour
    {
        [HideInInspector] public MeshCombiner meshCombiner;
        public LODGroup lodGroup;
    }
}
