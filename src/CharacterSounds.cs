/*
 * Plays the footstep clip once on the assigned audio source when Footstep is called, and does
 * nothing if no clip is set.
 */
using UnityEngine;

public class CharacterSounds : MonoBehaviour
{
    [SerializeField] private AudioSource _audioSource;
    [SerializeField] private AudioClip _clipFootstep;

    private void Footstep()
    {
        if (_clipFootstep != null)
        {
            _audioSource.PlayOneShot(_clipFootstep);
        }
    }
}
