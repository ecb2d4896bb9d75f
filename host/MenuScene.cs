using UnityEngine;

/// <summary>MainMenuScene (build index 1).</summary>
public static class MenuScene
{
    public static void Build()
    {
        MenuPanelManager manager = SceneKit.Add<MenuPanelManager>("MenuPanelManager");
        MenuServicePanels.Configure(manager);
    }
}
