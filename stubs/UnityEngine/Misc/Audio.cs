// Stand-ins for Unity's AudioSource and AudioClip: a source keeps its settings and plays its clip for the
// clip's length on unscaled time (or until Stop, or forever when looping). No sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool playing;
        float playStart;

        public bool isPlaying => playing && clip != null && (loop || Time.unscaledTime - playStart < clip.length);

        public void Play()
        {
            playing = clip != null;
            playStart = Time.unscaledTime;
        }

        public void Stop() => playing = false;

        // The playback position in seconds; setting it moves the start of the current play.
        public float time
        {
            get => clip == null || clip.length <= 0f ? 0f : (Time.unscaledTime - playStart) % clip.length;
            set => playStart = Time.unscaledTime - value;
        }
    }
}
