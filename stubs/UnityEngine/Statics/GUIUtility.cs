// Stand-in for the Unity engine's GUIUtility: the system clipboard, kept in memory.
namespace UnityEngine
{
    public class GUIUtility
    {
        static string _copyBuffer = "";
        public static string systemCopyBuffer { get => _copyBuffer; set => _copyBuffer = value ?? ""; }
    }
}
