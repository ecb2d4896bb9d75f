using UnityEngine;

/// <summary>
/// Colours shared by the game's screens.
/// </summary>
public static class GameColors
{
    /// <summary>The turquoise of the game's highlighted texts, [78fff7] in label markup.</summary>
    public static readonly Color TurqerColor = new Color(0.471f, 1f, 0.969f, 1f);
}
