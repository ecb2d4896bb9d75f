/*
 * A sound toggle: each click writes one flipped flag into both the music and sound preferences,
 * broadcasts a config update and swaps the sprite to match. Awake reads the music preference,
 * which defaults to on, to pick the first sprite.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    [SerializeField]
    private UISprite mySprite;
    private bool soundOn;

    public void EnableMusic()
    {
        soundOn = PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE, 1) == 1;
        PlayerPrefs.SetInt(AudioManager.MUSICPREFS_ENABLE, soundOn == true ? 0 : 1);
		PlayerPrefs.SetInt(AudioManager.SOUNDPREFS_ENABLE, soundOn == true ? 0 : 1);

        Messenger.Broadcast("config_update", MessengerMode.DONT_REQUIRE_LISTENER);
        soundOn = !soundOn;
        mySprite.spriteName = soundOn == true ? "sound_on" : "sound_off";
    }

    private void Awake()
    {
        soundOn = PlayerPrefs.GetInt(AudioManager.MUSICPREFS_ENABLE, 1) == 1;
        mySprite.spriteName = soundOn == true ? "sound_on" : "sound_off";
    }

    public void Click()
    {
        EnableMusic();
    }
}
