/*
 * Rotates the object every frame about each enabled local axis at RotationSpeed times ten degrees
 * per second; subclasses may override Update.
 */
using UnityEngine;

public class SpinOverTime : MonoBehaviour
{
    [SerializeField]
    protected float RotationSpeed;
    [SerializeField]
    protected bool byY;
    [SerializeField]
    protected bool byX;
    [SerializeField]
    protected bool byZ = true;

    protected virtual void Update()
    {
        if (!gameObject.activeInHierarchy) return;
        // Example: RotationSpeed 9 turns 90 degrees per second.
        if (byZ) transform.Rotate(new Vector3(0, 0, RotationSpeed * Time.deltaTime*10f));
        if (byX) transform.Rotate(new Vector3(RotationSpeed * Time.deltaTime * 10f, 0, 0));
        if (byY) transform.Rotate(new Vector3(0, RotationSpeed * Time.deltaTime * 10f, 0));
    }
}
