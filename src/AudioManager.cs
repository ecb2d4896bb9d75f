using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the sounds and music that Messenger events ask for, by clip name, while the player's
/// settings allow it. Under each prefs key 1 means on and a missing key counts as on. Each clip
/// gets its own AudioSource, so a sound asked for again restarts.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public const string MUSICPREFS_ENABLE = "music_enable";
    public const string SOUNDPREFS_ENABLE = "sound_enable";

    public static AudioManager Link = null;

    [SerializeField]
    private List<AudioClip> clips = new List<AudioClip>();

    private Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
    // A loop sound plays while at least one sender holds it on.
    private Dictionary<string, int> loopHolders = new Dictionary<string, int>();
    private AudioSource music;
    private bool musicOn, soundOn;

    /// <summary>
    /// The first instance becomes Link, listens and survives scene loads; a later copy removes
    /// itself without listening.
    /// </summary>
    void Awake()
    {
        if (Link == null)
        {
            Link = this;
            DontDestroyOnLoad(this);
            ReadConfig();
            Messenger<string, float>.AddListener("Play_sound", PlaySound);
            Messenger<string, bool, float>.AddListener("Play_music", PlayMusic);
            Messenger<string, float, bool>.AddListener("PlayLoopSound", PlayLoopSound);
            Messenger<string, float, float>.AddListener("PlaySoundAtTime", PlaySoundAtTime);
            Messenger.AddListener("config_update", OnConfigUpdate);
        }
        else
        {
            Destroy(this);
        }
    }

    void OnDestroy()
    {
        if (Link == this)
        {
            Messenger<string, float>.RemoveListener("Play_sound", PlaySound);
            Messenger<string, bool, float>.RemoveListener("Play_music", PlayMusic);
            Messenger<string, float, bool>.RemoveListener("PlayLoopSound", PlayLoopSound);
            Messenger<string, float, float>.RemoveListener("PlaySoundAtTime", PlaySoundAtTime);
            Messenger.RemoveListener("config_update", OnConfigUpdate);
        }
    }

    private void ReadConfig()
    {
        musicOn = PlayerPrefs.GetInt(MUSICPREFS_ENABLE, 1) == 1;
        soundOn = PlayerPrefs.GetInt(SOUNDPREFS_ENABLE, 1) == 1;
    }

    /// <summary>
    /// Returns null for a name with no clip, so unknown sounds are skipped.
    /// </summary>
    private AudioSource GetSource(string clipName)
    {
        AudioSource source;
        if (!sources.TryGetValue(clipName, out source))
        {
            AudioClip clip = clips.Find(x => x != null && x.name == clipName);
            if (clip == null)
            {
                return null;
            }
            source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            sources.Add(clipName, source);
        }
        return source;
    }

    private void PlaySound(string clipName, float volume)
    {
        PlaySoundAtTime(clipName, volume, 0);
    }

    /// <summary>
    /// Starts the clip at the given second, so a later start plays a shorter sound.
    /// </summary>
    private void PlaySoundAtTime(string clipName, float volume, float time)
    {
        AudioSource source = soundOn ? GetSource(clipName) : null;
        if (source == null)
        {
            return;
        }
        source.loop = false;
        source.volume = volume;
        source.Play();
        source.time = time;
    }

    /// <summary>
    /// One music at a time. With music off the choice is kept and starts when music is turned on.
    /// </summary>
    private void PlayMusic(string clipName, bool loop, float volume)
    {
        AudioSource source = GetSource(clipName);
        if (source == null)
        {
            return;
        }
        if (music != null && music != source)
        {
            music.Stop();
        }
        music = source;
        music.loop = loop;
        music.volume = volume;
        if (musicOn && !music.isPlaying)
        {
            music.Play();
        }
    }

    private void PlayLoopSound(string clipName, float volume, bool play)
    {
        AudioSource source = GetSource(clipName);
        if (source == null)
        {
            return;
        }
        int holders;
        loopHolders.TryGetValue(clipName, out holders);
        holders = Mathf.Max(0, holders + (play ? 1 : -1));
        loopHolders[clipName] = holders;
        source.loop = true;
        source.volume = volume;
        if (holders == 0)
        {
            source.Stop();
        }
        else if (soundOn && !source.isPlaying)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Rereads the settings: turning a kind off stops what plays, turning it on resumes the music
    /// and the held loops.
    /// </summary>
    private void OnConfigUpdate()
    {
        ReadConfig();
        foreach (KeyValuePair<string, AudioSource> pair in sources)
        {
            AudioSource source = pair.Value;
            bool on = source == music ? musicOn : soundOn;
            int holders;
            loopHolders.TryGetValue(pair.Key, out holders);
            if (!on)
            {
                source.Stop();
            }
            else if (!source.isPlaying && (source == music || holders > 0))
            {
                source.Play();
            }
        }
    }
}
