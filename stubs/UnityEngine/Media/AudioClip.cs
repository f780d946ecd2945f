// Stand-in for UnityEngine.AudioClip: name, sample count, rate and channels, no sound data.
// FromFileData reads the real length of a WAV file; other formats get length 0.
using System;
using System.Text;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() => Resources.Track(this);

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        /// <summary>Seconds.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        /// <summary>A clip for downloaded bytes: a RIFF/WAVE file gives its real sample count, rate and
        /// channels from its header; anything else is a clip of length 0.</summary>
        internal static AudioClip FromFileData(string name, byte[] data)
        {
            var clip = Create(name, 0, 1, 44100, false);
            if (data == null || data.Length < 12 || Ascii(data, 0) != "RIFF" || Ascii(data, 8) != "WAVE") return clip;
            int blockAlign = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                string id = Ascii(data, pos);
                long size = BitConverter.ToUInt32(data, pos + 4);
                int body = pos + 8;
                if (id == "fmt " && body + 16 <= data.Length)
                {
                    clip.channels = BitConverter.ToUInt16(data, body + 2);
                    clip.frequency = (int)BitConverter.ToUInt32(data, body + 4);
                    blockAlign = BitConverter.ToUInt16(data, body + 12);
                }
                else if (id == "data" && blockAlign > 0)
                {
                    clip.samples = (int)(Math.Min(size, data.Length - body) / blockAlign);
                    break;
                }
                pos = (int)Math.Min(int.MaxValue, body + size + (size & 1));
            }
            return clip;
        }

        static string Ascii(byte[] data, int at) => Encoding.ASCII.GetString(data, at, 4);
    }
}

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
}
