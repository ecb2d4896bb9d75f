/*
 * When the watched unit starts dying after being hit by an attacker, plays an immortal effect at
 * its attack point, at most once per enable. The death handler is subscribed in OnEnable and
 * removed in OnDisable, so only enabled instances react.
 */
using UnityEngine;

public class ProtossImmortalOnKill:MonoBehaviour
{
    [SerializeField] UnitTarget myTarget;
    [SerializeField] private Transform AttackPoint;
    

    private bool wasEnabled;

    private void Start()
    {
       
    }

    private void OnEnable()
    {
        wasEnabled = true;
        if (myTarget != null)
        {
            myTarget.DieStartEvent += AddDisableBuff;
        }
    }
    private void OnDisable()
    {
        if (myTarget != null)
        {
            myTarget.DieStartEvent -= AddDisableBuff;
        }
    }

    private void OnDestroy()
    {
       
    }

    void AddDisableBuff(ITarget target)
    {
        if (!wasEnabled)
            return;

        if (myTarget == null)

        {
            return;
        }

        if (myTarget.LastAttacker == null)

        {
            return;
        }

        if (myTarget.GetComponent<UnitBase>() == null)
            return;

        if (myTarget.GetComponent<UnitBase>().Unspawned)
            return;
        
        
        EffectsVisualManager.Link.AddImmortalEffect(AttackPoint.transform);
        // Cleared only after the effect is shown, so deaths that fail the checks leave it ready.
        this.wasEnabled = false;


    }
}
