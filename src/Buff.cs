using System;
using UnityEngine;

/// <summary>
/// A timed effect on a tower or unit, kept as a component on its object. The effect itself is
/// wired by whoever adds the buff through OnFixedTimeUpdate and undone in OnEnd, which runs once
/// when the time runs out or the buff is removed.
/// </summary>
public class Buff : MonoBehaviour
{
    /// <summary>
    /// Seconds left; counted down on fixed updates.
    /// </summary>
    public float Duration;
    /// <summary>
    /// A number the effect shows, e.g. a charge in percent.
    /// </summary>
    public float Value;

    public Type BuffType { get; private set; }
    public BuffTag MyTag { get; private set; }
    public Base MyBase { get; private set; }
    public Movement MyMovement { get; private set; }

    public event Action OnFixedTimeUpdate;
    public event Action OnEnd;
    /// <summary>
    /// The object died while the buff was on it.
    /// </summary>
    public event Action<IBaseControl> OnDie;
    /// <summary>
    /// The object died from this buff's own fixed update, e.g. from a burn.
    /// </summary>
    public event Action OnBuffKill;

    private bool isTicking;
    private bool ended;

    public static Buff AddBuff(ITarget target, TowerBase tB, Type buffType, float duration, int Stacks = 1, BuffTag tag = BuffTag.None, bool cancelable = false, bool consumable = false)
    {
        Component component = target as Component;
        if (component == null)
        {
            return null;
        }
        return AddBuff(component.gameObject, tB, buffType, duration, Stacks, tag, cancelable, consumable);
    }

    public static Buff AddBuff(Base target, TowerBase tB, Type buffType, float duration, int Stacks = 1, BuffTag tag = BuffTag.None, bool cancelable = false, bool consumable = false)
    {
        if (target == null)
        {
            return null;
        }
        return AddBuff(target.gameObject, tB, buffType, duration, Stacks, tag, cancelable, consumable);
    }

    /// <summary>
    /// A buff matches another of the same type, or of the same tag other than None.
    /// cancelable always adds a new buff; with consumable as well, the matching ones are removed
    /// first. Otherwise Stacks says how many matching buffs may be on the object: 1 only renews
    /// the longest duration of the match and adds nothing, 0 adds nothing when a match exists, and
    /// each match uses up one stack of a higher count. Returns the new buff, or null if none was
    /// added.
    /// </summary>
    public static Buff AddBuff(GameObject go, TowerBase tB, Type buffType, float duration, int Stacks = 1, BuffTag tag = BuffTag.None, bool cancelable = false, bool consumable = false)
    {
        if (go == null)
        {
            return null;
        }

        Buff[] buffs = go.GetComponents<Buff>();
        if (cancelable)
        {
            if (consumable)
            {
                foreach (Buff item in buffs)
                {
                    if (item.Matches(buffType, tag))
                    {
                        DestroyImmediate(item);
                    }
                }
            }
        }
        else
        {
            foreach (Buff item in buffs)
            {
                if (!item.Matches(buffType, tag))
                {
                    continue;
                }
                if (Stacks == 1)
                {
                    item.Duration = Mathf.Max(item.Duration, duration);
                    return null;
                }
                if (Stacks == 0)
                {
                    return null;
                }
                Stacks--;
            }
        }

        Buff buff = go.AddComponent<Buff>();
        buff.Init(tB, buffType, duration, tag);
        return buff;
    }

    private bool Matches(Type buffType, BuffTag tag)
    {
        return !ended && (BuffType == buffType || (MyTag != BuffTag.None && MyTag == tag));
    }

    /// <summary>
    /// The tower that cast the buff is not kept; the effect's own closure holds it.
    /// </summary>
    public void Init(TowerBase tB, Type buffType, float duration, BuffTag tag)
    {
        BuffType = buffType;
        Duration = duration;
        MyTag = tag;
        MyBase = GetComponent<Base>();
        MyMovement = GetComponent<Movement>();
        if (MyBase != null)
        {
            MyBase.DieStartEvent += OnBaseDie;
            if (MyBase.myTarget != null && MyBase.myTarget.MyUnitVisual != null)
            {
                MyBase.myTarget.MyUnitVisual.AddEffect(this);
            }
        }
    }

    private void FixedUpdate()
    {
        if (ended)
        {
            return;
        }

        isTicking = true;
        OnFixedTimeUpdate?.Invoke();
        isTicking = false;

        Duration -= Time.fixedDeltaTime;
        if (Duration <= 0)
        {
            End();
            Destroy(this);
        }
    }

    private void OnBaseDie(IBaseControl control)
    {
        OnDie?.Invoke(control);
        if (isTicking)
        {
            OnBuffKill?.Invoke();
        }
    }

    private void OnDestroy()
    {
        End();
    }

    private void End()
    {
        if (ended)
        {
            return;
        }
        ended = true;
        if (MyBase != null)
        {
            MyBase.DieStartEvent -= OnBaseDie;
        }
        OnEnd?.Invoke();
    }
}
