// Stand-in for UnityEngine.Playables (PlayableGraph, Playable, PlayableExtensions) and the animation
// playables of UnityEngine.Animations that play one clip on an Animator. Handles hold values; a playing
// graph's playables advance their time by the frame's delta time x speed, driven by a hidden object.
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine.Playables
{
    internal sealed class GraphData
    {
        public bool Valid = true, Playing;
        public readonly List<NodeData> Nodes = new List<NodeData>();
    }

    internal sealed class NodeData
    {
        public GraphData Graph;
        public bool Valid = true;
        public double Time, Speed = 1;
        public AnimationClip Clip;
    }

    public struct PlayableHandle
    {
        internal NodeData m;
        internal bool Alive => m != null && m.Valid && m.Graph.Valid;
    }

    public interface IPlayable { PlayableHandle GetHandle(); }

    public struct Playable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        internal Playable(PlayableHandle handle) { m_Handle = handle; }
        public PlayableHandle GetHandle() => m_Handle;
    }

    public struct PlayableGraph
    {
        internal GraphData m;
        static readonly List<GraphData> s_Playing = new List<GraphData>();
        static PlayableGraphDriver s_Driver;

        public static PlayableGraph Create(string name = null) => new PlayableGraph { m = new GraphData() };

        public bool IsValid() => m != null && m.Valid;
        public bool IsPlaying() => IsValid() && m.Playing;

        /// <summary>Starts advancing the graph's playables each frame.</summary>
        public void Play()
        {
            m.Playing = true;
            if (s_Driver == null)
            {
                // A new driver (the first, or after Engine.Reset destroyed the old one): earlier graphs are stale.
                s_Playing.Clear();
                var go = new GameObject("PlayableGraphDriver") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                s_Driver = go.AddComponent<PlayableGraphDriver>();
                s_Driver.m_Awoken = true; // also when created while a scene is being built
            }
            if (!s_Playing.Contains(m)) s_Playing.Add(m);
        }
        public void Stop() { if (m != null) { m.Playing = false; s_Playing.Remove(m); } }
        public void Destroy() { Stop(); m.Valid = false; foreach (var n in m.Nodes) n.Valid = false; }

        public Playable GetRootPlayable(int index) => new Playable(new PlayableHandle { m = m.Nodes[index] });

        internal PlayableHandle AddNode(AnimationClip clip)
        {
            var node = new NodeData { Graph = m, Clip = clip };
            m.Nodes.Add(node);
            return new PlayableHandle { m = node };
        }

        /// <summary>Game-time update: each playable's time grows by the frame's delta time x its speed.</summary>
        internal static void AdvancePlaying()
        {
            foreach (var g in s_Playing.ToArray())
            {
                if (!g.Valid || !g.Playing) { s_Playing.Remove(g); continue; }
                foreach (var n in g.Nodes) if (n.Valid) n.Time += Time.deltaTime * n.Speed;
            }
        }
    }

    /// <summary>The hidden object's behaviour that advances every playing graph once a frame.</summary>
    internal sealed class PlayableGraphDriver : MonoBehaviour
    {
        void Update() => PlayableGraph.AdvancePlaying();
    }

    public static class PlayableExtensions
    {
        static NodeData N<U>(U p) where U : struct, IPlayable => p.GetHandle().m;

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable => playable.GetHandle().Alive;
        public static void Destroy<U>(this U playable) where U : struct, IPlayable { if (playable.IsValid()) N(playable).Valid = false; }
        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable => N(playable).Speed = value;
        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable => N(playable).Speed;
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable => N(playable).Time = value;
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => N(playable).Time;
    }
}

namespace UnityEngine.Animations
{
    public struct AnimationClipPlayable : IPlayable
    {
        readonly PlayableHandle m_Handle;
        AnimationClipPlayable(PlayableHandle handle) { m_Handle = handle; }
        public PlayableHandle GetHandle() => m_Handle;

        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip) => new AnimationClipPlayable(graph.AddNode(clip));
        public AnimationClip GetAnimationClip() => m_Handle.m?.Clip;

        public static implicit operator Playable(AnimationClipPlayable playable) => new Playable(playable.m_Handle);
        /// <summary>Every playable here is a clip playable; a null handle throws, as Unity's cast does.</summary>
        public static explicit operator AnimationClipPlayable(Playable playable) =>
            playable.GetHandle().m != null ? new AnimationClipPlayable(playable.GetHandle()) : throw new System.InvalidCastException("Incompatible handle");
    }

    public struct AnimationPlayableOutput
    {
        Animator m_Target;
        PlayableHandle m_Source;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target) => new AnimationPlayableOutput { m_Target = target };
        public void SetSourcePlayable<V>(V value) where V : struct, IPlayable => m_Source = value.GetHandle();
    }

    public static class AnimationPlayableUtilities
    {
        /// <summary>A new graph playing the clip on the animator (one clip playable, one output), as Unity builds it.</summary>
        public static AnimationClipPlayable PlayClip(Animator animator, AnimationClip clip, out PlayableGraph graph)
        {
            graph = PlayableGraph.Create("PlayClip");
            var output = AnimationPlayableOutput.Create(graph, "AnimationClip", animator);
            var playable = AnimationClipPlayable.Create(graph, clip);
            output.SetSourcePlayable(playable);
            graph.Play();
            return playable;
        }
    }
}
