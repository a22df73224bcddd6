// Stand-in for Unity's audio: AudioClip.Create and an AudioSource that "plays" for the clip's length in simulated time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = (float)lengthSamples / frequency;
            return clip;
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float start;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return playing && clip != null && (loop || Time.time - start < clip.length); }
        }

        /// <summary>
        /// No sound is made; isPlaying only compares the time since Play with the clip's length.
        /// </summary>
        public void Play()
        {
            playing = true;
            start = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
