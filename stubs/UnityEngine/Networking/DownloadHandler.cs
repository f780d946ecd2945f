// Stand-in for UnityEngine.Networking's download handlers (buffer, texture, audio clip) and the
// UnityWebRequestTexture / UnityWebRequestMultimedia shortcuts. A texture gets its real size by decoding
// (StbImageSharp); a clip its real length when the data is a WAV file, else length 0. Textures and clips
// are named after the URL's file name without extension.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;

        public bool isDone { get; private set; }
        public byte[] data => m_Data;
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);
        public string error { get; private set; }

        /// <summary>Stores the received bytes; on a successful transfer builds the content. Returns the
        /// handler's error, or null.</summary>
        internal string Receive(byte[] received, bool success, string url)
        {
            m_Data = received;
            isDone = true;
            if (success) error = BuildContent(received ?? Array.Empty<byte>(), NameOf(url));
            return error;
        }

        internal virtual string BuildContent(byte[] received, string name) => null;

        static string NameOf(string url)
        {
            try { return Path.GetFileNameWithoutExtension(Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.LocalPath : url); }
            catch (Exception) { return ""; }
        }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get; private set; }

        internal override string BuildContent(byte[] received, string name)
        {
            var t = new Texture2D(2, 2) { name = name };
            if (!t.LoadImage(received)) return "Failed to decode texture";
            texture = t;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

        public AudioClip audioClip { get; private set; }

        internal override string BuildContent(byte[] received, string name)
        {
            audioClip = AudioClip.FromFileData(name, received);
            return null;
        }

        public static AudioClip GetContent(UnityWebRequest www) => ((DownloadHandlerAudioClip)www.downloadHandler).audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture(!nonReadable) };
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) =>
            new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
