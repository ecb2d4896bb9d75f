/*
 * A mission asset holding a level's race, name, rewards, starting resources and allowed module
 * names. It also holds fixed scene names used for loading, and a serialized gold factor applied
 * through ApplayFactor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "Mission_", menuName = "Create Mission", order = 4)]
public class Mission : ScriptableObject
{
    public const string BattleSceneNameTerran = "Level_path_test";
    public const string BattleSceneNameZerg = "Level_path_zerg";
    public const string BattleSceneNameProtos = "protoss_level_test";
    public const string MainMenuScene = "MainMenuScene";
    public const string TestLoadingScene = "load_test";

    [SerializeField]
    float GoldFactor = 1;

    public MapRaceType levelRace;
    public string LevelName = string.Empty;
    public int Level = 1;
    public int FirstGold = 100;             //Стартовое золото
    public int SecondGold = 75;             //Вторичное золото за активность
    public int Crystals = 10;
    public int Dust = 100;
    public int StartEnergy = 90;            //Стартовая энергия
    public int CountSoul = 10;              //Количество душ
    public List<string> modules = new List<string>();

    public void ApplayFactor()
    {
        // Each value is truncated after scaling: FirstGold 100 and SecondGold 75 with factor 1.5
        // give 150 and 112. Every call multiplies again, so calling it twice compounds the factor.
        FirstGold = (int)(FirstGold * GoldFactor);
        SecondGold = (int)(SecondGold * GoldFactor);
    }
}
