/*
 * Video capture queries answer through callbacks that carry a status plus a value.
 * IsCaptureSupported is the exception and returns its bool directly. Overlay state changes go to a
 * registered listener, and unregistering takes no argument.
 */
using System;
namespace GooglePlayGames.BasicApi.Video
{
    public interface IVideoClient
    {
        void GetCaptureCapabilities (System.Action<ResponseStatus,VideoCapabilities> callback);
        void ShowCaptureOverlay ();
        void GetCaptureState (System.Action<ResponseStatus,VideoCaptureState> callback);
        void IsCaptureAvailable (VideoCaptureMode captureMode, System.Action<ResponseStatus,bool> callback);
        bool IsCaptureSupported ();
        void RegisterCaptureOverlayStateChangedListener (CaptureOverlayStateListener listener);
        void UnregisterCaptureOverlayStateChangedListener ();
    }
}
