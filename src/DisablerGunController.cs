using System;
using UnityEngine;

/// <summary>
/// One gun of the disabler unit. A shot draws the disable arc to the tower, applies the disable
/// and recoil callbacks, then raises ShootCompleteEvent. A dead unit's gun does not fire.
/// </summary>
public class DisablerGunController : MonoBehaviour
{
    public event Action ShootCompleteEvent;

    private bool isDead;

    public void Shoot(TowerBase tb, Action<TowerBase> disableAction, Action afterShoot)
    {
        if (isDead || tb == null)
            return;
        EffectsVisualManager.Link.ShowShortDisable(transform.position, tb.GlobalPosition);
        disableAction?.Invoke(tb);
        afterShoot?.Invoke();
        ShootCompleteEvent?.Invoke();
    }

    public void UnitDead()
    {
        isDead = true;
    }

    public void UnitAlive()
    {
        isDead = false;
    }
}
