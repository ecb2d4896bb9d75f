using UnityEngine;

/// <summary>The battle scene's settings, ads and tutorial parts.</summary>
public static class BattleServicePanels
{
    public static void Configure(Transform sceneRoot)
    {
        GameSceneButtons buttons = sceneRoot.GetComponentsInChildren<GameSceneButtons>(true)[0];

        // The kit filled the tutorial's link back to the buttons with a copy of its own.
        BattleTutorial tutorial = MenuServicePanels.Get<BattleTutorial>(buttons, "battleTutorial");
        GameSceneButtons copy = MenuServicePanels.Get<GameSceneButtons>(tutorial, "gsb");
        if (copy != buttons) Object.DestroyImmediate(copy.gameObject);
        MenuServicePanels.Set(tutorial, "gsb", buttons);
        MenuServicePanels.Button("TutorialNext", tutorial.transform, tutorial.NextButtonClick);

        EndGamePresenter endGame = sceneRoot.GetComponentsInChildren<EndGamePresenter>(true)[0];
        endGame.gameObject.AddComponent<UIRoot>();
        // The end window hides the tower manager's stability bar, not a copy of its own.
        EndGameView view = MenuServicePanels.Get<EndGameView>(endGame, "view");
        Object.DestroyImmediate(MenuServicePanels.Get<StabilityShower>(view, "stabilityShower").gameObject);
        TowerManagerView towerView = sceneRoot.GetComponentsInChildren<TowerManagerView>(true)[0];
        MenuServicePanels.Set(view, "stabilityShower", MenuServicePanels.Get<StabilityShower>(towerView, "stabilityShower"));
        MenuServicePanels.Rename(MenuServicePanels.Get<SimpleButton>(endGame, "AdmobButton"), "DoubleGoldButton", endGame.ShowRewardVideo);

        SettingsGameScenePanel settings = new GameObject("SettingsGameScenePanel").AddComponent<SettingsGameScenePanel>();
        settings.transform.SetParent(sceneRoot, false);
        MenuServicePanels.Set(settings, "gsb", buttons);
        SceneKit.Fill(settings);
        MenuServicePanels.Button("GameSettingsButton", sceneRoot, () => settings.Show());
        MenuServicePanels.Exit(settings, "GameSettingsClose", () => settings.Hide());
        MenuServicePanels.Rename(MenuServicePanels.Get<UISprite>(settings, "soundSprite"), "GameSoundButton", settings.OnSoundsClick);
        MenuServicePanels.Rename(MenuServicePanels.Get<UISprite>(settings, "musicSprite"), "GameMusicButton", settings.OnMusicClick);

        SoundController sound = SceneKit.Add<SoundController>("SoundController", sceneRoot);
        MenuServicePanels.Rename(MenuServicePanels.Get<UISprite>(sound, "mySprite"), "SoundToggle", sound.Click);

        // The first level teaches building: a hint pauses the battle when the loading view goes.
        if (DataHolder.Link.mission.Level == 1)
        {
            TowerHelper helper = SceneKit.Add<TowerHelper>("TowerHelper", sceneRoot);
            MenuServicePanels.Rename(MenuServicePanels.Get<GameObject>(helper, "gameObjectToShow").transform, "TowerHint", helper.Click);
        }
    }
}
