using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

public class TriggerAction_PlayAnimation : MonoBehaviour, ISimpleInteractableObject
{
    [SerializeField] private AnimationClip _animationClip;

    private PlayableGraph _playableGraph;
    private Animator _animator;
    
    void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    public void TriggerAction()
    {
        Play(_animationClip);
    }

    private void OnDisable()
    {
        // The graph handle stays invalid until Play first runs, so disabling earlier skips this.
        if (_playableGraph.IsValid())
        {
            _playableGraph.Destroy();
        }
    }

    /// <summary>
    /// Plays an animation clip with PlayableGraph approach.
    /// It stops any other playing and destroys graph before.
    /// </summary>
    /// <param name="clip">Animation clip to play.</param>
    /// <param name="speed">Speed that affects clip playback speed and transitions.</param>
    public void Play(AnimationClip clip, float speed = 1f)
    {
        if (_animator == null) // Sometimes Animator can't be found in Awake
        {
            _animator = GetComponentInChildren<Animator>();
        }
        
        // Destroy the old graph before PlayClip overwrites this handle, or the previous graph can
        // no longer be released.
        if (_playableGraph.IsValid())
        {
            _playableGraph.Stop();
            _playableGraph.Destroy();
        }
        
        AnimationPlayableUtilities.PlayClip(_animator, clip, out _playableGraph);
        // Speed multiplies the clip's playback rate, so 0.5 plays at half speed.
        _playableGraph.GetRootPlayable(0).SetSpeed(speed);
    }
}
