using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The packs a balancer may swap in, and the rule for swapping them.
/// </summary>
public class PackResolver : MonoBehaviour
{
    public static PackResolver Link = null;

    [SerializeField]
    private List<UnitPack> packs = new List<UnitPack>();

    /// <summary>
    /// The first instance becomes Link and survives scene loads; a later copy removes itself.
    /// </summary>
    void Awake()
    {
        if (Link == null)
        {
            Link = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// Packs are of the same type when they spawn the same models in the same order, whatever the
    /// variants' strength.
    /// </summary>
    public bool IsSameType(IList<UnitStats> units1, IList<UnitStats> units2)
    {
        if (units1 == null || units2 == null || units1.Count != units2.Count)
        {
            return false;
        }
        for (int i = 0; i < units1.Count; i++)
        {
            if (units1[i].model != units2[i].model)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Replaces each starting pack by the known pack whose hp is closest to its hp scaled so that
    /// the mix reaches desiredHp. A pack then weaker than the strongest divided by diversity is
    /// picked again among those at least that strong. A null combination counts one of each pack,
    /// a short one counts none of the rest.
    /// </summary>
    public void PickBestPacks(List<StartingBalance.PackShare> startingPacks, List<int> combination, float desiredHp, float diversity)
    {
        float currentHp = 0;
        for (int i = 0; i < startingPacks.Count; i++)
        {
            currentHp += startingPacks[i].Pack.Hp * (combination == null ? 1 : i < combination.Count ? combination[i] : 0);
        }
        if (currentHp <= 0)
        {
            return;
        }
        float[] targets = new float[startingPacks.Count];
        float strongest = 0;
        for (int i = 0; i < startingPacks.Count; i++)
        {
            targets[i] = startingPacks[i].Pack.Hp * desiredHp / currentHp;
            startingPacks[i].Pack = Closest(targets[i], 0) ?? startingPacks[i].Pack;
            strongest = Mathf.Max(strongest, startingPacks[i].Pack.Hp);
        }
        for (int i = 0; i < startingPacks.Count; i++)
        {
            if (startingPacks[i].Pack.Hp < strongest / diversity)
            {
                startingPacks[i].Pack = Closest(targets[i], strongest / diversity) ?? startingPacks[i].Pack;
            }
        }
    }

    private UnitPack Closest(float hp, float minHp)
    {
        UnitPack best = null;
        foreach (UnitPack pack in packs)
        {
            if (pack.Hp >= minHp && (best == null || Mathf.Abs(pack.Hp - hp) < Mathf.Abs(best.Hp - hp)))
            {
                best = pack;
            }
        }
        return best;
    }
}
