// Stand-in for MeshCombineStudio's ModifiedFPSCounter: frames per second of the last frame, in unscaled time.
using UnityEngine;

namespace MeshCombineStudio
{
    public class ModifiedFPSCounter : MonoBehaviour
    {
        public float currentFPS;

        void Update()
        {
            if (Time.unscaledDeltaTime > 0f)
                currentFPS = 1f / Time.unscaledDeltaTime;
        }
    }
}
