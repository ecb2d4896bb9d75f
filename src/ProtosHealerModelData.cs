/*
 * Plays the cast animation when the linked shield creator reports it is ready, provided GetStat is
 * non-zero. ShowShieldEffect then applies shields through that creator and plays the particles.
 */
using UnityEngine;

public class ProtosHealerModelData : UnitModelData {
    [SerializeField] private ProtossShieldCreatorUnit pscu;
    [SerializeField]private ParticleSystem ps;
    private void Awake() {
        pscu.ReadyToCast += WhenReadyToCast;
    }

    private void OnDestroy() {
        pscu.ReadyToCast -= WhenReadyToCast;
    }

    private void WhenReadyToCast() {
        if (GetStat != 0)
        {
            animator.SetTrigger("castspell");
        }
    }

    public void ShowShieldEffect() {
        pscu.SetShieldToUnits();
        ps.Play();
    }
}
