/// <summary>
/// Result sent with "Game_Result"; no member is named by the code yet.
/// </summary>
public enum GameResultEnum
{
}
