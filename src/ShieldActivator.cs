/*
 * Gives this unit permanent immortality while enabled and, on a 3-second cycle driven by
 * Time.time, shields nearby units from the watcher. Each FixedUpdate plays a visual effect once
 * per cycle. While the generator phase is on and this unit can attack, it also renews a short
 * immortality buff on every UnitBase in watcher.units.
 */
using UnityEngine;

public class ShieldActivator : MonoBehaviour
{
    [SerializeField]
    private SimpleWatcher watcher;

    private const float timeRestor = 1f, timeActivate = 2f, VisualEffectTime = timeRestor / 4f;

    [SerializeField]
    private UnitTarget myTarget;

    private bool hasDoneEffect = false;

    private float radius = 20f;

    private void FixedUpdate()
    {
        if (DoEffect)
        {
            EffectsVisualManager.Link.DoPaladinEfect(transform);
            hasDoneEffect = true;
        }
        if (ShieldGeneratorIsActive && myTarget.EnabledToAttack)
        {
            foreach (IBaseControl i in watcher.units)
            {
                if (i is UnitBase)
                {
                    AddShield((UnitBase)i);
                }
            }
        }
    }

    private void AddShield(UnitBase unit)
    {
        // The duration is 1.2 fixed steps, so the buff must be renewed every FixedUpdate and
        // lapses soon after the phase ends. While the buff lasts, the unit cannot attack.
        var x = Buff.AddBuff(unit.myTarget, null, GetType(), Time.fixedDeltaTime * 1.2f, 1, BuffTag.Immortality, false, false);
        if (x != null)
        {
            unit.myTarget.EnabledToAttack = false;
            x.OnEnd += () => unit.myTarget.EnabledToAttack = true;
        }
    }

    private bool DoEffect
    {
        get
        {
            // The first 0.75 s of each cycle rearms the flag; after that the effect fires once.
            if ((Time.time % 3f) < 0.75f)
            {
                hasDoneEffect = false;
                return false;
            }
            return !hasDoneEffect && true;
        }
    }
    /// <summary>
    /// Example: at Time.time 7.5, 7.5 % 3 = 1.5 &gt; 1, so the generator is active.
    /// </summary>
    static private bool ShieldGeneratorIsActive { get { return (Time.time % 3f) > timeRestor ? true : false; } }

    private void OnEnable()
    {
        Buff.AddBuff(myTarget, null, GetType(), float.MaxValue, 1, BuffTag.Immortality, false, false);
        if (ShieldGeneratorIsActive && myTarget.EnabledToAttack)
        {
            watcher.UnitPassed += (ub, passed) =>
            {
                if (passed && ub is UnitBase)
                {
                    AddShield(ub as UnitBase);
                }
            };
        }
    }
    private void OnDisable()
    {
        watcher.Clear();
    }
}
