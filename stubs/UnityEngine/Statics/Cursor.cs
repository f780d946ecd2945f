// Stand-in for the Unity engine's Cursor, CursorLockMode and CursorMode: visibility, lock state and the texture set as cursor.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        /// <summary>The texture last set as cursor (null: the system's arrow).</summary>
        public static Texture2D current { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => current = texture;
    }
}
