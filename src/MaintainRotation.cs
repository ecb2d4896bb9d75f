using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps an object turned to the camera and offset from its parent.
/// </summary>
public class MaintainRotation : MonoBehaviour
{
    public Vector3 MRotation;
    public Vector3 MOffset;

    /// <summary>
    /// Shared by all instances, and nothing moves until it is set.
    /// </summary>
    public static Transform cameraObj;

    public void LateUpdate()
    {
        if(cameraObj != null)
        {
            transform.rotation = Quaternion.Euler(cameraObj.rotation.eulerAngles + MRotation);

            // MOffset is in world space and ignores the parent's rotation.
            transform.position = transform.parent.position + MOffset;
        }
    }
}
