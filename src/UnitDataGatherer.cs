/*
 * Records a unit's wave and spawn numbers and reports to AIBalancer.Link how the unit's run ended,
 * by soul loss, the exit or the core. Init subscribes KilledOrPassed to the unit's die-start
 * event. The handler unsubscribes, reports only when the balancer exists and is initialized, and
 * then removes this component.
 */
using UnityEngine;

public class UnitDataGatherer : MonoBehaviour
{
    public short WaveNum;
    public short SpawnId;
    public bool ReachedCore;
    public bool SoulAtFault;

    public float Mul;
    /// <summary>
    /// Relative tolerance for counting the core as reached: 0.05 means a difference within 5% of
    /// the reference core distance.
    /// </summary>
    private const float CoreDistance = 0.05f;

    public void Init(short waveNum, short spawnId)
    {
        WaveNum = waveNum;
        SpawnId = spawnId;
        ReachedCore = false;

        // Mul starts at 1 and SetMultiplier multiplies into it, so calls with 2 and then 0.5 leave
        // it at 1.
        Mul = 1f;

        GetComponent<ITarget>().DieStartEvent += KilledOrPassed;
    }

    public void KilledOrPassed(ITarget t)
    {
        // The handler unsubscribes before reporting, so the event keeps no reference to this
        // component once it is destroyed below.
        GetComponent<ITarget>().DieStartEvent -= KilledOrPassed;
        if (AIBalancer.Link != null && AIBalancer.Link.IsInitialized)
        {
            if ((t as UnitTarget).GetComponent<UnitBase>().ReachedTheExit)
            {
                // Waves before the last, index Count - 1, report only the soul loss; the last wave
                // also reports ReachedExit.
                if (WaveNum < AIBalancer.Link.CurrentSpawner.CurrentLevelData.Count - 1)
                {
                    // With SoulAtFault, blame is assigned per soul: if the unit carried a soul
                    // farther than that soul's DistanceCarried, this unit is blamed, otherwise the
                    // soul's recorded culprit wave and spawn are.
                    if (SoulAtFault)
                    {
                        UnitBase ub = (t as UnitTarget).GetComponent<UnitBase>();
                        foreach (SoulAI sa in ub.soulsAi)
                        {
                            // Distance along the path from where the soul was picked up to the
                            // unit's current position.
                            float dist = ub.GetComponent<Movement>().Path.GetDistance(sa.pickUpPos, ub.transform.position, true, true);
                            if (dist > sa.DistanceCarried)
                            {
                                AIBalancer.Link.SoulLostDueTo(WaveNum, SpawnId);
                            }
                            else
                            {
                                AIBalancer.Link.SoulLostDueTo(sa.MainCulpritWave, sa.MainCulpritSpawnId);
                            }
                        }
                    }
                    else
                    {
                        AIBalancer.Link.SoulLostDueTo(WaveNum, SpawnId);
                    }
                }
                else
                {
                    if (SoulAtFault)
                    {
                        UnitBase ub = (t as UnitTarget).GetComponent<UnitBase>();
                        foreach (SoulAI sa in ub.soulsAi)
                        {
                            float dist = ub.GetComponent<Movement>().Path.GetDistance(sa.pickUpPos, ub.transform.position, true, true);
                            if (dist > sa.DistanceCarried)
                            {
                                AIBalancer.Link.ReachedExit(WaveNum, SpawnId);
                                AIBalancer.Link.SoulLostDueTo(WaveNum, SpawnId);
                            }
                            else
                            {
                                AIBalancer.Link.SoulLostDueTo(sa.MainCulpritWave, sa.MainCulpritSpawnId);
                            }
                        }
                    }
                    else
                    {
                        AIBalancer.Link.ReachedExit(WaveNum, SpawnId);
                        AIBalancer.Link.SoulLostDueTo(WaveNum, SpawnId);
                    }
                }
            }
            else
            {
                // Away from the exit, the core is reported if ReachedCore is already set or if the
                // unit is close enough to the core now.
                if (ReachedCore)
                {
                    AIBalancer.Link.ReachedCore(WaveNum, SpawnId);
                }
                else
                {
                    Movement m = GetComponent<Movement>();
                    float coreDist = m.Path.GetCoreDistance(m.transform.position);
                    float vector3DistEnd = m.Path.GetCoreDistance();
                    // This is the relative difference between the two core distances; e.g. 19.5
                    // and 20 give 0.5 / 20 = 0.025, which is under 0.05, so the core counts as
                    // reached.
                    if (Mathf.Abs(coreDist - vector3DistEnd) / vector3DistEnd < CoreDistance)
                    {
                        ReachedCore = true;
                        AIBalancer.Link.ReachedCore(WaveNum, SpawnId);
                    }
                }
            }
        }

        // Only this component is destroyed, not the unit, whether or not anything was reported.
        Destroy(this);
    }

    internal void SetMultiplier(float mul)
    {
        Mul *= mul;
    }
}
