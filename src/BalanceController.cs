/*
 * Holds inspector-set data for balance runs: missions, tower damage assets, strategies, starting
 * balances, AI prefabs, wave data, one scene name for each of three factions, level labels and
 * controls to disable. It declares no methods.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;

public class BalanceController : MonoBehaviour
{
	public MeshCombineStudio.TimeScaleAdjust Adjuster;
	bool cameraState = false;
	public Camera mCamera;
	public Camera[] AllCameras;
	/// <summary>
	/// The kind of balance data that SaveType selects.
	/// </summary>
	public enum BalanceType
	{
		Units,
		TowerDamages,
		TowerEffectivness,
	}

	public Mission[] Missions;

	public TextAsset[] TowerDamagesDatas;

	public Strategy[] Strategies;

	public StartingBalance[] StartingBalances;
	public AIBalancer AIBalancerPrefab;
	public WaveItemObject CopyFromSave;
  public string dataPath;

	public BalanceType SaveType;
	public int SaveLevel;

	public AIBalancer unitBalancer;

	public int currentLevel;

	int MaxLevel;
	int MinLevel;

	public UILabel MinLevelLabel;
	public UILabel MaxLevelLabel;
	public UILabel ProgressLabel;

	public string TerranScene;
	public string ZergScene;
	public string ProtossScene;

	[Space]
	public GameObject[] ControlsToDisable;

	public AIPlayer AIPlayerPrefab;


	public List<WaveItemObject> UnitsAndWavesData;

	public Upgrade UniversalUpgrade;
}
