/*
 * Pre-level mission dialog. It announces itself through init_window and then hides. SetMission
 * fills in the level, waves, star rating and element counts, stores the start action and shows the
 * window. Infinity mode replaces the numbers with ∞ and hides the stars and the plot button. Once
 * a stored score reaches 5, that score appears on the start button together with a second restart
 * button.
 */
using System;
using UnityEngine;

public class MissionWindow : MonoBehaviour
{
	[SerializeField] private GameObject DialogButton;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UILabel wavesLabel;
	[SerializeField] private UILabel airCount;
	[SerializeField] private UILabel waterCount;
	[SerializeField] private UILabel earthCount;
	[SerializeField] private UILabel fireCount;
    [SerializeField] private UISprite[] stars;
    [SerializeField] private UILabel firstButtonLabel;
    [SerializeField] private GameObject SecondButton;
    [SerializeField] private UITexture bgTexture;
    private Action onClick;
    private int levelToShow;

	void Start()
	{
		Messenger<MissionWindow>.Broadcast("init_window", this, MessengerMode.DONT_REQUIRE_LISTENER);
		Hide();
	}

	public void SetMission(string lvl, int starsCount, int wavesCount, int airCount, int waterCount, int earthCount, int fireCount, Action act, bool isInfinity = false)
	{
        // int.Parse throws on a non-numeric level string; the parsed value is used only by the
        // show-plot-again event.
        levelToShow = int.Parse(lvl);
        Show();
        levelLabel.text = I2.Loc.ScriptLocalization.Get("level") + " " + (isInfinity ? "∞" : lvl);
        wavesLabel.text = I2.Loc.ScriptLocalization.Get("waves_count") + " " + (isInfinity ? "∞" : wavesCount.ToString());
		DialogButton.SetActive(!isInfinity);
		int i = 0;
		foreach (var star in stars)
		{
			// The first starsCount stars are white and the rest blue, e.g. 2 of 3 stars gives
			// white, white, blue.
			star.spriteName = starsCount > i ? "mm_white_star" : "mm_blue_star";
			star.gameObject.SetActive(!isInfinity);
			i++;
		}
		this.airCount.text = "-  " + (isInfinity ? "∞" : airCount.ToString());
		this.waterCount.text = "-  " + (isInfinity ? "∞" : waterCount.ToString());
		this.earthCount.text = "-  " + (isInfinity ? "∞" : earthCount.ToString());
		this.fireCount.text = "-  " + (isInfinity ? "∞" : fireCount.ToString());

        var leaederboard = isInfinity && PlayerPrefs.GetInt(PlayGamesScript.INFINITY_TAG, 0) >= 5;
        // Integer division rounds the stored value down to a multiple of 5, e.g. 23 shows as (20).
        firstButtonLabel.text = I2.Loc.ScriptLocalization.Get("start_button") + (leaederboard ? "(" + PlayerPrefs.GetInt(PlayGamesScript.INFINITY_TAG, 0) / 5 * 5 + ")" : string.Empty);
        SecondButton.SetActive(leaederboard);
        bgTexture.height = leaederboard ? 600 : 500;
		onClick = act;
	}

    public void OnStartButtonClick()
    {
        // Does nothing until SetMission has stored an action; the window hides after running it.
        if (onClick != null)
        {
            onClick.Invoke();
            Hide();
        }
    }

    public void OnRestartClick()
    {
        if (onClick != null)
        {
            // Resets the stored infinity value to 0 before starting, so the next infinity
            // SetMission hides the restart option.
            PlayerPrefs.SetInt(PlayGamesScript.INFINITY_TAG, 0);
            PlayerPrefs.Save();
            onClick.Invoke();
            Hide();
        }
    }

    public void OnShowPlotAgainClick()
    {
        Messenger<int>.Broadcast("show_plot_again", levelToShow, MessengerMode.DONT_REQUIRE_LISTENER);
    }

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
