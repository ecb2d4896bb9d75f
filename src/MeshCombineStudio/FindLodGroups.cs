using UnityEngine;

namespace MeshCombineStudio
{
    /// <summary>
    /// Logs every LODGroup under this object, including inactive ones, in the editor and in play
    /// mode.
    /// </summary>
    [ExecuteInEditMode]
    public class FindLodGroups : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector to run one more search. Update clears it, so each set gives one
        /// run.
        /// </summary>
        public bool find;

        void Start()
        {
            // Searches once as soon as the component starts.
            FindLods();
        }

        void Update()
        {
            if (find)
            {
                find = false;
                FindLods();
            }
        }

        void FindLods()
        {
            // The true argument includes children that are inactive.
            LODGroup[] lods = GetComponentsInChildren<LODGroup>(true);
            for (int i = 0; i < lods.Length; i++)
            {
                Debug.Log(lods[i].name);
            }
            Debug.Log("---------------------------------------------");
            Debug.Log("LODGroups found " + lods.Length);
            Debug.Log("---------------------------------------------");
        }
    }
}
