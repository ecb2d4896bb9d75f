/*
 * Quality levels: Unknown is -1, then SD 0 up through FullHD 3.
 */
namespace GooglePlayGames.BasicApi
{
    public enum VideoQualityLevel
    {
        Unknown = -1,
        SD,
        HD,
        XHD,
        FullHD
    }
}
