// Stand-in for the render pipeline settings (UnityEngine.Rendering.GraphicsSettings and the Universal
// Render Pipeline's asset): the asset holds the render scale the game sets; nothing is rendered.
namespace UnityEngine.Rendering
{
    public class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        static RenderPipelineAsset s_Current;
        public static RenderPipelineAsset currentRenderPipeline
        {
            get => s_Current ? s_Current : s_Current = ScriptableObject.CreateInstance<Universal.UniversalRenderPipelineAsset>();
            set => s_Current = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        public float renderScale { get; set; } = 1f;
    }
}
