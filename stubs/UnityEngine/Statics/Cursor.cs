// Stand-in for the Unity engine's Cursor, CursorLockMode and CursorMode (visibility and lock state; no cursor images yet).
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
