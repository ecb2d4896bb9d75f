// Stand-in for Unity's Camera: projects between screen pixels (Screen's size) and the world from its transform,
// perspective (fieldOfView) or orthographic (orthographicSize). Nothing is drawn.
using System;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode
    {
        DepthNormals = 2
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public DepthTextureMode depthTextureMode;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // Camera-space offset of a screen point on the plane one unit ahead (perspective) or at the camera (orthographic).
        Vector3 PlaneOffset(Vector3 screen)
        {
            float nx = 2f * screen.x / pixelWidth - 1f, ny = 2f * screen.y / pixelHeight - 1f;
            float halfH = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float aspect = (float)pixelWidth / pixelHeight;
            return new Vector3(nx * halfH * aspect, ny * halfH, orthographic ? 0f : 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 o = PlaneOffset(position);
            Quaternion q = transform.rotation;
            return orthographic
                ? new Ray(transform.position + q * o, q * Vector3.forward)
                : new Ray(transform.position, q * o);
        }

        // position.z is the distance ahead of the camera, as in Unity.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 o = PlaneOffset(position);
            Vector3 local = orthographic ? new Vector3(o.x, o.y, position.z) : o * position.z;
            return transform.position + transform.rotation * local;
        }
    }
}
