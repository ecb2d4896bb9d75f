/*
 * Shows a localized coming-soon label with a live countdown to a date set in the inspector. Show
 * activates the object and restarts the countdown coroutine, stopping any earlier one so that two
 * loops never write the label. Each second the loop rebuilds the text from the time left until
 * midnight of that date, by local time. Hide and OnDestroy stop the loop.
 */
using System.Collections;
using UnityEngine;

public class ComingSoonScript : MonoBehaviour
{
    [SerializeField] private UILabel label;
    [SerializeField] private int day;
    [SerializeField] private int month;
    [SerializeField] private int year;
    private IEnumerator cor;

    public void Show()
    {
        gameObject.SetActive(true);
        if (cor != null) {
            StopCoroutine(cor);
        }
        cor = ShowColdown();
        StartCoroutine(cor);
    }

    public void Hide()
    {
        if (cor != null) {
            StopCoroutine(cor);
        }
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (cor == null) {
            return;
        }
        StopCoroutine(cor);
        cor = null;
    }

    private IEnumerator ShowColdown()
    {
        while (true) {
            // Once the date has passed the span is negative, so the shown parts turn negative too.
            System.TimeSpan timeToRelease = new System.DateTime(year, month, day) - System.DateTime.Now;
            label.text = I2.Loc.ScriptLocalization.Get("coming_soon") +
                         "\n" + timeToRelease.Days +
                         "d " + timeToRelease.Hours +
                         "h " + timeToRelease.Minutes +
                         "m " + timeToRelease.Seconds + "s";
            yield return new WaitForSeconds(1f);
        }
    }
}
