using UnityEngine;

/// <summary>The scenes the player can load, built in code: name, build index and what each creates.</summary>
public static class Scenes
{
    /// <summary>What the player does at start: a fresh engine, the game's data, and the boot scene (build index 0).</summary>
    public static void Start()
    {
        Engine.Reset();
        GameData.Create();
        Engine.AddScene("Boot", 0, BootScene.Build);
        Engine.AddScene(Mission.MainMenuScene, 1, () => { BootScene.AddPlayerData(); MenuScene.Build(); });
        Engine.AddScene(Mission.TestLoadingScene, 2, BootScene.BuildLoading);
        Engine.AddScene(Mission.BattleSceneNameTerran, 3, () => BattleScene.Build(MapRaceType.Terran));
        Engine.AddScene(Mission.BattleSceneNameZerg, 4, () => BattleScene.Build(MapRaceType.Zerg));
        Engine.AddScene(Mission.BattleSceneNameProtos, 5, () => BattleScene.Build(MapRaceType.Protos));
        ToolScenes.Register();
        Engine.LoadFirstScene();
        Engine.Frame();
    }
}
