/*
 * Plays a ground-crack effect whose particle size and outward speed scale with a radius; Awake
 * caches the modules that Play writes, so Play must come after Awake.
 */
using UnityEngine;

public class SeismicEffectVisual : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem cracksParticles;
    [SerializeField]
    private ParticleSystem hackParticles;
    [SerializeField]
    private ParticleSystem glowParticles;

    ParticleSystem.MainModule crackMain;
    ParticleSystem.MainModule glowMain;
    ParticleSystem.VelocityOverLifetimeModule hackVelocity;

    void Awake()
    {
        crackMain = cracksParticles.main;
        glowMain = glowParticles.main;
        hackVelocity = hackParticles.velocityOverLifetime;
    }

    public void Play(float radius)
    {
        // Example: radius 4 gives a start size of 1 for cracks and glow and a radial multiplier of
        // 11.2; the glow system is sized here but not started.
        crackMain.startSize = glowMain.startSize = radius * 0.25f;
        hackVelocity.radialMultiplier = radius * 2.8f;
        cracksParticles.Play();
        hackParticles.Play();
    }
}
