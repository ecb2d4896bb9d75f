/*
 * Shows a hint object either when the loading view hides or a set delay after a chosen wave
 * starts, and pauses the game while it is visible. Show broadcasts a time scale of zero and starts
 * a real-time wait, and only after minTimeToShow seconds does Click let Hide restore the
 * remembered speed and deactivate the object.
 */
using System.Collections;
using UnityEngine;

public class TowerHelper : MonoBehaviour
{
    [SerializeField]
    private float delayBeforeShowInSec;
    [SerializeField]
    private GameObject gameObjectToShow;

    private bool isStart;
    [SerializeField]
    private bool showOnStart = true;

    [SerializeField]
    private int waveToShow = 1;

    [SerializeField] private float minTimeToShow = 2;

    private IEnumerator WaitEnum()
    {
        while (true)
        {
            // Real time is used because the time scale is zero while the object is shown, so a
            // scaled wait would not advance.
            float pauseEndTime = Time.realtimeSinceStartup + minTimeToShow;
            while (Time.realtimeSinceStartup < pauseEndTime)
            {
                yield return 0;
            }

            break;
        }

        isStart = true;
    }

    private void Awake()
    {
        // Only one of the two events is subscribed, chosen by showOnStart, and OnDestroy removes
        // that same one.
        if (showOnStart) Messenger.AddListener("hide_loading_view", Show);
        else Messenger<int, bool>.AddListener("new_wave_start", OnNewWaveStart);
        gameObjectToShow.SetActive(false);
    }

    private void OnDestroy()
    {
        if (showOnStart) Messenger.RemoveListener("hide_loading_view", Show);
        else Messenger<int, bool>.RemoveListener("new_wave_start", OnNewWaveStart);
    }

    private float timeScale = 1;

    private void OnNewWaveStart(int waveNum, bool isFinal)
    {
        if (waveNum == waveToShow)
        {
            StartCoroutine(ShowCorotine());
        }
    }

    private IEnumerator ShowCorotine()
    {
        yield return new WaitForSeconds(delayBeforeShowInSec);
        Show();
    }

    private void Show()
    {
        // Only a speed above 1 is stored; otherwise Hide restores the last stored value, initially
        // 1.
        if (Time.timeScale > 1) timeScale = Time.timeScale;
        gameObjectToShow.SetActive(true);
        Messenger<float>.Broadcast("time_scale_update", 0);
        StartCoroutine(WaitEnum());
    }

    private void Hide()
    {
        Messenger<float>.Broadcast("time_scale_update", timeScale);
        gameObjectToShow.SetActive(false);
    }

    public void Click()
    {
        if (isStart)
        {
            Hide();
        }
    }
}
