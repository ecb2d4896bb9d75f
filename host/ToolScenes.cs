using UnityEngine;

/// <summary>Scenes for the tools: the AI player and balancer, the level editor, the test and trailer scripts.</summary>
public static class ToolScenes
{
    public static void Register()
    {
    }
}
