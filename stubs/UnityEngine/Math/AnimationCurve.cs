// Stand-in for the Unity engine type AnimationCurve.
using System;
using Newtonsoft.Json;

namespace UnityEngine
{
    // Keys are kept sorted by time. Outside the first and last key the curve holds the end values.
    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public Keyframe[] keys
        {
            get => (Keyframe[])_keys.Clone();
            set
            {
                _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        [JsonIgnore] public int length => _keys.Length;
        public Keyframe this[int index] => _keys[index];

        // Returns the index of the new key, or -1 if a key already sits at that time.
        public int AddKey(Keyframe key)
        {
            if (Array.Exists(_keys, k => k.time == key.time)) return -1;
            var list = new Keyframe[_keys.Length + 1];
            _keys.CopyTo(list, 0);
            list[_keys.Length] = key;
            keys = list;
            return Array.FindIndex(_keys, k => k.time == key.time);
        }

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        // Cubic Hermite between neighbouring keys using outTangent of the left key and inTangent of the right key.
        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            Keyframe last = _keys[_keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value; // stepped
            float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * dt * k0.outTangent
                 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * dt * k1.inTangent;
        }
    }
}
