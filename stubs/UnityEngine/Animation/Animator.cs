// Stand-in for UnityEngine.Animator and AnimationClip: value holders (no poses are computed); the
// playables that play clips on an Animator are in Playables.cs.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
    }

    public class AnimationClip : Object
    {
        /// <summary>Seconds; settable here, since the stand-in has no curves to measure.</summary>
        public float length { get; set; }
    }
}
