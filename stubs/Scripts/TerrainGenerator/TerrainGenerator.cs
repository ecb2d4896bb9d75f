// Stand-in for the outside terrain generator: holds the 128x128 height grid that is set on it.
using UnityEngine;

public class TerrainGenerator : MonoBehaviour
{
    public float[,] heights = new float[128, 128];

    public float[,] GetHeightArray()
    {
        return heights;
    }
}
