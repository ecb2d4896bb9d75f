/*
 * Settings window for the game scene that pauses the game while open and toggles the sound and
 * music flags stored in PlayerPrefs. Show pauses through GameSceneButtons only if the game is not
 * already paused and records that it did, so Hide resumes only a pause this panel caused.
 */
using UnityEngine;

public class SettingsGameScenePanel : MonoBehaviour, IPanelControl
{
	[SerializeField] private UIPanel myPanel;
	[SerializeField] private Transform leftBoreder;
	[SerializeField] private Transform rightBorder;
	[SerializeField] private UITexture blackBg;
	[SerializeField] private UIWidget container;
	[SerializeField] private GameObject panelBg;
	[SerializeField] private Collider exitCollider;
	[SerializeField] private GameSceneButtons gsb;
	[SerializeField] private UISprite soundSprite;
	[SerializeField] private UISprite musicSprite;

	private int absBorderPosition;
	private bool needToUnPause;

	public int Depth
	{
		get { return 2; }
	}

	void Start()
	{
		// The border position is recorded before the instant hide, so the panel starts closed;
		// needToUnPause is still false at that point, so no unpause happens.
		absBorderPosition = (int)rightBorder.transform.localPosition.x;
		Hide(false);
	}

	public void Show(int widgetDepth = 2, object[] parametres = null)
	{
		needToUnPause = false;
		if (!gsb.IsGamePaused)
		{			
			gsb.PauseButtonClick();
			needToUnPause = true;
		}
		// A missing PlayerPrefs key counts as 1, meaning enabled.
		musicSprite.spriteName = PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
		soundSprite.spriteName = PlayerPrefs.GetInt(AudioManager.SOUNDPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";

		StaticWindowShower.ShowOpenAnimation(this, gameObject, leftBoreder, rightBorder, absBorderPosition, blackBg, panelBg, container, exitCollider);
	}

	public void Hide(bool withAnimation = true)
	{
		if (needToUnPause)
		{
			gsb.PauseButtonClick();
		}
		StaticWindowShower.ShowCloseAnimation(this, gameObject, withAnimation, leftBoreder, rightBorder, blackBg, panelBg, container, exitCollider);
	}

	public void OnSoundsClick()
	{
		// The new value is the opposite of the state shown by the sprite; it is saved first and
		// read back to set the sprite, and config_update then lets listeners apply the change.
		PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, soundSprite.spriteName == "checkbox_active" ? 0 : 1);		
		soundSprite.spriteName = PlayerPrefs.GetInt(AudioManager.SOUNDPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
		Messenger.Broadcast("config_update", MessengerMode.DONT_REQUIRE_LISTENER);

	}

	public void OnMusicClick()
	{
		PlayerPrefs.SetInt(AudioManager.MUSICPREFS_ENABLE, musicSprite.spriteName == "checkbox_active" ? 0 : 1);
		musicSprite.spriteName = PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE, 1) == 1 ? "checkbox_active" : "checkbox_inactive";
		Messenger.Broadcast("config_update", MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
