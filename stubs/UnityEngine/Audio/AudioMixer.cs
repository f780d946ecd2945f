// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup: exposed parameters held by name, no mixing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        /// <summary>Every name counts as exposed: the value is kept and true returned.</summary>
        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
        /// <summary>False (value 0) for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) => m_Floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer) { audioMixer = mixer; }
        public AudioMixer audioMixer { get; }
    }
}
