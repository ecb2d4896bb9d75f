using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawn timing: the pause between packs, and the gap between two units of a pack, which is half
/// the spacing of the one plus half the spacing of the other, as bodies in a line.
/// </summary>
public class SpawnDelayHolder : MonoBehaviour
{
    public static SpawnDelayHolder Link = null;

    [SerializeField]
    private float betweenSpawnsDelay = 2f;
    [Tooltip("Spacing of a model not in the list")]
    [SerializeField]
    private float defaultUnitDelay = 0.5f;
    [SerializeField]
    private List<ModelDelay> modelDelays = new List<ModelDelay>();

    [Serializable]
    public class ModelDelay
    {
        public ModelEnum Model;
        public float Delay;
    }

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

    public static float BetweenSpawnsDelay
    {
        get { return Link.betweenSpawnsDelay; }
    }

    /// <summary>
    /// With spacings 0.4 and 1, a big unit after a small one comes 0.7 s later.
    /// </summary>
    public static float GetUnitSpawnDelay(ModelEnum previous, ModelEnum next)
    {
        return (Link.GetSpacing(previous) + Link.GetSpacing(next)) / 2;
    }

    private float GetSpacing(ModelEnum model)
    {
        ModelDelay item = modelDelays.Find(x => x.Model == model);
        return item != null ? item.Delay : defaultUnitDelay;
    }
}
