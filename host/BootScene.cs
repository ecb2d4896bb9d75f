using UnityEngine;

/// <summary>The boot scene (build index 0) and the loading scene.</summary>
public static class BootScene
{
    public static void Build()
    {
    }

    public static void BuildLoading()
    {
    }
}
