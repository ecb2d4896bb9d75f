/*
 * Logs an error-level message and raises Droped when OnDrop runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefaultDropArea : MonoBehaviour {
    void OnDrop()
    {
        Debug.LogError("dropped");
        if (Droped != null)
        {
            Droped();
        }
    }

    public event System.Action Droped;
}
