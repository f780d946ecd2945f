/*
 * Plays the attached AudioSource's music and pauses it through a state-machine registration. The
 * registration's one-element array holds the enum's default value, and PlayMusic and PauseMusic
 * are its callbacks.
 */
using UnityEngine;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom{
    public class VoiceChatMusic : MonoBehaviour
    {
        private AudioSource _music;

        void Awake()
        {
            _music = GetComponent<AudioSource>();
        }

        // Use this for initialization
        void Start()
        {
            AddStatesAction( new VoiceChatStates[1], null, null, PlayMusic, PauseMusic, this );
            PlayMusic();
        }

        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

        void PauseMusic()
        {
            _music.Pause();
        }

        void PlayMusic()
        {
            // The isPlaying check keeps a track that is already playing from being restarted.
            if (!_music.isPlaying)
            {
                _music.Play();
            }
        }
    }
}
