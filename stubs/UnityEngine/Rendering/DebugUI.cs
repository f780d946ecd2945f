// Stand-in for UnityEngine.Rendering.DebugUI (the render pipeline's debug panel), which a file imports
// with `using static` and does not otherwise use.
namespace UnityEngine.Rendering
{
    public class DebugUI { }
}
