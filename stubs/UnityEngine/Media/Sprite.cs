// Stand-in for UnityEngine.Sprite: a texture, the rectangle of it used and the pivot.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Sprite() => Resources.Track(this);

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>In pixels from the rect's corner, as Unity reports it.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <param name="pivot">Normalised (0..1) within the rect, as Unity takes it.</param>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y),
                pixelsPerUnit = pixelsPerUnit,
            };
    }
}
