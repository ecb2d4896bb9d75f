/*
 * Forwards this object's trigger enter and exit callbacks to subscribers, and exposes the view
 * radius of a capsule collider as Range. Reading Range gives 0 when there is no collider. Setting
 * it reuses an existing capsule or adds a trigger capsule centred on the object and aligned with
 * its local Z axis.
 */
using System;
using UnityEngine;

public class ViewRelay : MonoBehaviour
{
    [SerializeField]
    private CapsuleCollider ColliderOfView;
    
    public event Action<Collider> OnTriggerEnterRelayed;
    public event Action<Collider> OnTriggerExitRelayed;
    
    private void OnTriggerExit(Collider other)
    {
        if (OnTriggerExitRelayed != null)
        {
            OnTriggerExitRelayed(other);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (OnTriggerEnterRelayed != null)
        {
            OnTriggerEnterRelayed(other);
        }
    }



    public virtual float Range
    {
        get
        {
            if (ColliderOfView != null)
            {
                return ColliderOfView.radius;
            }
            return 0;
        }
        set
        {
            if (ColliderOfView == null)
            {
                ColliderOfView = GetComponent<CapsuleCollider>();
            }

            if (ColliderOfView == null)
            {
                ColliderOfView = gameObject.AddComponent<CapsuleCollider>();
                ColliderOfView.isTrigger = true;
                ColliderOfView.center = Vector3.zero;
                ColliderOfView.direction = 2;
            }

            // Height is four times the radius, for example Range 5 gives radius 5 and height 20.
            ColliderOfView.height = value * 4;
            ColliderOfView.radius = value;
        }
    }
}
