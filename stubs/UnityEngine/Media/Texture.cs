// Stand-in for UnityEngine.Texture and Texture2D: size and sampling settings only, no pixels kept.
// LoadImage decodes PNG/JPEG/... through StbImageSharp to learn the real width and height.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        protected Texture() => Resources.Track(this);

        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Decodes PNG or JPEG data and takes its size; on bad data returns false and the
        /// texture becomes Unity's 8x8 error image.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            try
            {
                var image = ImageResult.FromMemory(data ?? Array.Empty<byte>(), ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (Exception)
            {
                width = height = 8;
                return false;
            }
        }
    }
}
