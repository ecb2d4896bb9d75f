using UnityEngine;

/// <summary>The main menu's settings, rate, update, first-part reward, video and tutorial panels.</summary>
public static class MenuServicePanels
{
    public static void Configure(MenuPanelManager manager)
    {
    }
}
