using System;

/// <summary>
/// Holder of the level difficulty record that AppriserLevelData saves.
/// </summary>
public class WaveDiffcultyAppriser
{
    [Serializable]
    public class LevelDiffcultyData
    {
    }
}
