// Stand-in for UnityEngine.AudioSource: no sound; it is "playing" for its clip's length in Time.time
// (looped: until stopped), and one-shots keep it playing for theirs.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float m_StartTime, m_StartAt, m_OneShotEnd = float.NegativeInfinity;
        float? m_PausedAt;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Length => clip != null ? clip.length : 0f;
        /// <summary>
        /// Measured in scaled Time.time, so Time.timeScale stretches or freezes playback here,
        /// unlike Unity, where audio plays on in real time whatever the time scale.
        /// </summary>
        float Elapsed => Time.time - m_StartTime;
        bool MainPlaying => m_Playing && m_PausedAt == null && (loop ? Length > 0f : Elapsed < Length);

        public bool isPlaying => MainPlaying || Time.time < m_OneShotEnd;

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (m_PausedAt != null) return m_PausedAt.Value;
                if (!MainPlaying) return m_StartAt;
                return loop ? Elapsed % Length : Elapsed;
            }
            set
            {
                if (m_PausedAt != null) m_PausedAt = value;
                else if (MainPlaying) m_StartTime = Time.time - value;
                else m_StartAt = value;
            }
        }

        /// <summary>Starts the clip from the beginning (or the set time); a paused source resumes.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_PausedAt != null) { m_StartTime = Time.time - m_PausedAt.Value; m_PausedAt = null; return; }
            if (clip == null) return;
            m_StartTime = Time.time - m_StartAt;
            m_StartAt = 0f;
            m_Playing = true;
        }

        /// <summary>
        /// volumeScale is ignored here, since nothing is heard, unlike Unity, where it scales the
        /// one-shot's loudness.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length);
        }

        public void Pause() { if (MainPlaying) m_PausedAt = time; }

        public void Stop()
        {
            m_Playing = false;
            m_PausedAt = null;
            m_OneShotEnd = float.NegativeInfinity;
        }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }
}
