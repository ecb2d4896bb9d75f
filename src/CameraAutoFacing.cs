using UnityEngine;

public class CameraAutoFacing : MonoBehaviour {

    private Transform cam;
    void Awake() {
        cam = Camera.main.transform;
    }
    // Update is called once per frame
    void Update() {
        // Turning to face the main camera every frame keeps billboards such as bars readable.
        transform.LookAt(cam);
    }
}
