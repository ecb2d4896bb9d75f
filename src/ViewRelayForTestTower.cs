/*
 * Sizes a trigger capsule from its Basis range and relays enter and exit contacts of attackable
 * UnitForTesting objects as events carrying the basis name. TestTower subscribes to these events
 * to record timings.
 */
using System;
using UnityEngine;

public class ViewRelayForTestTower : MonoBehaviour
{
    public Basis MyBasis;

    [SerializeField]
    CapsuleCollider ColliderOfView;
    public event Action<string> OnTriggerEnterRelayed;
    public event Action<string> OnTriggerExitRelayed;

    public void Awake()
    {
        // BaseRangeInc must have at least seven entries for this index.
        Range = MyBasis.BaseRange * MyBasis.BaseRangeInc[6];
    }

    public virtual float Range
    {
        get
        {
            if (ColliderOfView != null)
            {
                return ColliderOfView.radius;
            }
            return 0f;
        }
        // Creates a trigger capsule on demand, centred on the object with direction 1 (the Y
        // axis). Its height is always four times the radius, so a range of 5 gives radius 5 and
        // height 20.
        set
        {
            if (ColliderOfView == null)
            {
                ColliderOfView = gameObject.AddComponent<CapsuleCollider>();
                ColliderOfView.isTrigger = true;
                ColliderOfView.center = Vector3.zero;
                ColliderOfView.direction = 1;
            }
            ColliderOfView.height = value * 4;
            ColliderOfView.radius = value;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<UnitForTesting>() != null)
        {
            // Units not currently enabled to attack raise no event.
            if (!other.GetComponent<ITarget>().EnabledToAttack) return;
            // Exit reports Name as enter does, so both keys match for TestTower to
            // group them.
            OnTriggerExitRelayed?.Invoke(MyBasis.Name);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<UnitForTesting>() != null)
        {
            if (!other.GetComponent<ITarget>().EnabledToAttack) return;
            OnTriggerEnterRelayed?.Invoke(MyBasis.Name);
        }
    }
}
