/*
 * Clears the serialized watcher after the base death handling runs.
 */
using UnityEngine;

public class TeranHealerUnitModelData : UnitModelData
{
    [SerializeField]
    private SimpleWatcher wathcer;

    public override void DieStart(UnitBase uBase)
    {
        base.DieStart(uBase);
        wathcer.Clear();
    }
}
