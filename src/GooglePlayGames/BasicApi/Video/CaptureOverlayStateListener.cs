/*
 * Callback that receives a changed capture overlay state.
 */
namespace GooglePlayGames.BasicApi.Video
{
    public interface CaptureOverlayStateListener
    {
        void OnCaptureOverlayStateChanged (VideoCaptureOverlayState overlayState);
    }
}
