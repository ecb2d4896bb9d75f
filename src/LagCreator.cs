using UnityEngine;

/// <summary>
/// Searches for "DataHolder" counter times each frame while Work is set, to load the main thread.
/// </summary>
public class LagCreator : MonoBehaviour
{
    public bool Work;
    public bool WithLog;
    public int counter = 10;

    void Update()
    {
        if (Work)
            for (int i = 0; i < counter; i++)
            {
                if (WithLog)
                { Debug.LogError(GameObject.Find("DataHolder").name); }
                else
                { GameObject.Find("DataHolder"); }
            }
    }
}
