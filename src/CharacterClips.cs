/*
 * Holds animation clips assigned in the Inspector: one walking clip, plus sitting and standing
 * versions of the same eight gestures, with no logic of its own.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;

public class CharacterClips : MonoBehaviour
{
    public AnimationClip Walk;

    /// <summary>
    /// Header only groups these fields in the Inspector and has no effect at runtime.
    /// </summary>
    [Header("Sitting Animations")]
    public AnimationClip Idle_Sit;
    public AnimationClip Wave_Sit;
    public AnimationClip Applaud_Sit;
    public AnimationClip Nod_Sit;
    public AnimationClip Shrug_Sit;
    public AnimationClip No_Sit;
    public AnimationClip Signal_Sit;
    public AnimationClip ThumbUp_Sit;

    [Header("Standing Animations")]
    public AnimationClip Idle_Stand;
    public AnimationClip Wave_Stand;
    public AnimationClip Applaud_Stand;
    public AnimationClip Nod_Stand;
    public AnimationClip Shrug_Stand;
    public AnimationClip No_Stand;
    public AnimationClip Signal_Stand;
    public AnimationClip ThumbUp_Stand;
}
