/*
 * ScriptableObject asset holding one WaveDiffcultyAppriser.LevelDiffcultyData value.
 */
using UnityEngine;

public class AppriserLevelData : ScriptableObject
{
	public WaveDiffcultyAppriser.LevelDiffcultyData data;
}
