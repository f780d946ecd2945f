/*
 * Asset holding sound variants plus a shared mixer group and volume; SimpleAudioManager picks one
 * clip at random each time it plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace CALMENO
{
    [CreateAssetMenu(fileName ="SimpleAudioClip", menuName = "GarsaVex/SimpleAudioClip", order = 1)]
    public class SimpleAudioClip : ScriptableObject
    {
        public List<AudioClip> Clips;
        public AudioMixerGroup OutputMixer;
        public float Volume = 1f;
    }
}
