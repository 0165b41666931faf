// Stand-in for UnityEngine's AudioSource, AudioClip and AudioDataLoadState: no sound, but play state follows the clip's length.
namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool m_Playing;
        float m_StartTime;

        // A clip plays for its length (a blank clip of length 0 ends at once).
        public bool isPlaying { get { return m_Playing && clip != null && Time.unscaledTime - m_StartTime < clip.length; } }

        public void Play() { m_Playing = true; m_StartTime = Time.unscaledTime; }
        public void Stop() { m_Playing = false; }
    }
}

// The namespace of Unity's audio mixer; the code imports it but uses none of its types.
namespace UnityEngine.Audio
{
    internal static class AudioMixerNamespace { }
}
