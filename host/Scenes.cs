using UnityEngine;

/// <summary>The scenes the player can load, built in code: name, build index and what each creates.</summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.AddScene("Boot", 0, () => new GameObject("Boot"));
        Engine.AddScene("MainMenuScene", 1, () => new GameObject("MainMenu"));
    }
}
