using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One avatar: the facade its callers use over its parts. CharacterLook gives the look and facial
/// expressions, CharacterAnimation and CharacterClips the body states, CharacterComment the speech
/// bubble and audio, CharacterNavigation the walking. Clicking it shows one of its comments.
/// </summary>
[RequireComponent(typeof(CharacterNavigation))]
public class Character : MonoBehaviour, ISimpleInteractableObject
{
    /// <summary>
    /// A character's data file: its look code and what it says when clicked.
    /// </summary>
    [Serializable]
    public class Data
    {
        public string CharacterLook;
        public CharacterComment.Comment[] CharacterComments;
    }

    public enum CharacterState
    {
        Standing,
        Sitting,
        Waving,
        Applauding,
        Nodding,
        Shrugging,
        Headshaking,
        Signaling,
        ThumbUp,
    }

    public enum CharacterFacingDirection
    {
        DontChange,
        FaceLeft,
        FaceRight,
    }

    /// <summary>
    /// The first seven values are the ones CharacterLook draws for a random look.
    /// </summary>
    public enum EmotionState
    {
        Neutral,
        Happy,
        HappyBlush,
        Laughing,
        Excited,
        Unpleased,
        Angry,
        Suprised,
        Scared,
        Ashamed,
        PlayfulFlirty,
        Sleepy,
        Sad,
        SadCrying,
        Mischievous,
    }

    public enum HandPose
    {
        Normal,
        Spread,
        ThumbUp,
        Point,
        Open,
    }

    public enum BodySide
    {
        Left,
        Right,
        Both,
    }

    /// <summary>
    /// The values are the look definition's VoicePitch indices.
    /// </summary>
    public enum VoicePitch
    {
        LOW,
        HIGH,
    }

    [SerializeField] private CharacterLook _look;
    [SerializeField] private CharacterAnimation _animation;
    [SerializeField] private CharacterClips _clips;
    [SerializeField] private CharacterComment _comment;
    /// <summary>
    /// The visual root: turned to face left or right and scaled by body size.
    /// </summary>
    [SerializeField] private Transform _model;

    /// <summary>
    /// Within this distance of a MoveTo target the walk counts as arrived.
    /// </summary>
    private const float ARRIVAL_DISTANCE = 0.1f;
    private const float FINAL_TWEEN_SPEED = 1.0f;

    private CharacterNavigation _navigation;
    private CharacterState _pose = CharacterState.Standing;
    private CharacterState _state = CharacterState.Standing;
    private float _sizeScale = 1.0f;
    private float _scaleY = 1.0f;

    private bool _movingToTarget;
    private Vector3 _moveTarget;
    private CharacterState _stateAfterMovement;
    private CharacterFacingDirection _facingAfterMovement;
    private bool _tweenToFinalPosition;
    private bool _walkStarted;

    private Coroutine _stateResetCoroutine;
    private Coroutine _emotionResetCoroutine;

    private void Awake()
    {
        _navigation = GetComponent<CharacterNavigation>();
        _navigation.OnWalkStateChanged += OnWalkStateChanged;
        _comment.Initialize(_look.GetHeadRoot());
    }

    private void Update()
    {
        if (!_movingToTarget)
            return;

        var toTarget = _moveTarget - transform.position;
        toTarget.y = 0.0f;
        // Arrived when near the target, or when a walk that had started has stopped.
        if (toTarget.magnitude > ARRIVAL_DISTANCE && (!_walkStarted || _navigation.IsWalking))
            return;

        _movingToTarget = false;
        if (_tweenToFinalPosition)
            _navigation.TweenToPosition(_moveTarget, FINAL_TWEEN_SPEED);
        Face(_facingAfterMovement);
        SetState(_stateAfterMovement, 0.0f);
    }

    #region Look

    public CharacterLook.CharacterLookDefinition GenerateRandomLook(string seedString)
    {
        return _look.GenerateRandomLook(seedString);
    }

    public string GetCurrentLookString()
    {
        return _look.GetCurrentLookString();
    }

    public CharacterLook.CharacterLookDefinition GetLookDefinition()
    {
        return _look.GetCurrentLookDefinition();
    }

    public void SetLookDefinition(string lookString)
    {
        SetLookDefinition(CharacterLook.CharacterLookDefinition.DeserializeFromString(lookString));
    }

    public void SetLookDefinition(CharacterLook.CharacterLookDefinition lookDefinition)
    {
        _look.SetLook(lookDefinition);
    }

    public void SetVoicePitch(VoicePitch pitch)
    {
        var lookDefinition = _look.GetCurrentLookDefinition();
        lookDefinition.VoicePitch = (int)pitch;
        _look.SetLook(lookDefinition);
    }

    /// <summary>
    /// Body size 0 to MAX_BODY_SIZE scales the model from 0.5 to 1.5; half the maximum is 1.
    /// </summary>
    public void SetSize(int bodySize)
    {
        _sizeScale = 0.5f + (float)bodySize / CharacterLook.MAX_BODY_SIZE;
        ApplyScale();
    }

    public void SetScaleY(float scaleY)
    {
        _scaleY = scaleY;
        ApplyScale();
    }

    private void ApplyScale()
    {
        var facingSign = Mathf.Sign(_model.localScale.x);
        _model.localScale = new Vector3(facingSign * _sizeScale, _sizeScale * _scaleY, _sizeScale);
    }

    #endregion

    #region Comments

    public void InitCommments(CharacterComment.Comment[] comments, string analyticsID)
    {
        _comment.InitComments(comments);
        _comment.AnalyticsID = analyticsID;
    }

    /// <summary>
    /// Reads a Character.Data file: the look and the comments.
    /// </summary>
    public void InitializeFromJsonData(string json, string analyticsID)
    {
        var data = JsonUtility.FromJson<Data>(json);
        SetLookDefinition(data.CharacterLook);
        InitCommments(data.CharacterComments, analyticsID);
    }

    public void MakeComment(string comment, float delay)
    {
        _comment.DisplayComment(comment, delay);
    }

    public void HasMic(bool hasMic)
    {
        _comment.DisplayMic(hasMic);
    }

    /// <summary>
    /// A click on the character: it says one of its comments.
    /// </summary>
    public void TriggerAction()
    {
        _comment.DisplayRandomComment();
    }

    #endregion

    #region Movement

    public bool IsCurrentlyWalking => _movingToTarget || _navigation.IsWalking;

    public void Stand()
    {
        SetState(CharacterState.Standing, 0.0f);
    }

    /// <summary>
    /// Appears at the position at once.
    /// </summary>
    public void PhaseTo(Vector3 position, CharacterState state, CharacterFacingDirection facing)
    {
        _movingToTarget = false;
        _navigation.WarpToPosition(position);
        Face(facing);
        SetState(state, 0.0f);
    }

    /// <summary>
    /// Walks to the position; on arrival it takes the state and facing, after a last tween onto the
    /// exact spot if asked.
    /// </summary>
    public void MoveTo(Vector3 position, CharacterState stateAfterMovement, CharacterFacingDirection facingAfterMovement, bool tweenToFinalPosition)
    {
        _moveTarget = position;
        _stateAfterMovement = stateAfterMovement;
        _facingAfterMovement = facingAfterMovement;
        _tweenToFinalPosition = tweenToFinalPosition;
        _movingToTarget = true;
        _walkStarted = false;
        _navigation.WalkToPosition(position);
        PlayWalk(position - transform.position);
    }

    /// <summary>
    /// Walks on in the direction until StopMoving, which gives the state to take.
    /// </summary>
    public void MoveInDirection(Vector3 direction, CharacterState stateAfterMovement, CharacterFacingDirection facingAfterMovement)
    {
        _movingToTarget = false;
        _navigation.WalkInDirection(direction);
        PlayWalk(direction);
    }

    public void StopMoving(CharacterState state, CharacterFacingDirection facing)
    {
        _movingToTarget = false;
        _navigation.StopMoving();
        Face(facing);
        SetState(state, 0.0f);
    }

    private void PlayWalk(Vector3 direction)
    {
        Face(direction.x < 0 ? CharacterFacingDirection.FaceLeft : CharacterFacingDirection.FaceRight);
        _animation.Play(_clips.Walk);
    }

    private void OnWalkStateChanged(bool isWalking)
    {
        _walkStarted |= isWalking;
    }

    private void Face(CharacterFacingDirection facing)
    {
        if (facing == CharacterFacingDirection.DontChange)
            return;

        var sign = facing == CharacterFacingDirection.FaceLeft ? -1.0f : 1.0f;
        var scale = _model.localScale;
        _model.localScale = new Vector3(sign * Mathf.Abs(scale.x), scale.y, scale.z);
        _comment.SetCharacterDirection(sign);
    }

    #endregion

    #region States

    /// <summary>
    /// Plays the state's clip in the current pose (sitting or standing). With a duration above 0 the
    /// character goes back to its pose afterwards.
    /// </summary>
    public void SetState(CharacterState state, float duration)
    {
        if (_stateResetCoroutine != null)
        {
            StopCoroutine(_stateResetCoroutine);
            _stateResetCoroutine = null;
        }

        if (state == CharacterState.Standing || state == CharacterState.Sitting)
            _pose = state;

        _state = state;
        _animation.Play(ClipFor(state));
        _look.SetHandPose(state == CharacterState.ThumbUp ? HandPose.ThumbUp : HandPose.Normal, BodySide.Right);

        if (duration > 0.0f && gameObject.activeInHierarchy)
            _stateResetCoroutine = StartCoroutine(ResetAfter(duration, () => SetState(_pose, 0.0f)));
    }

    public void ShowEmotion(EmotionState emotion, float duration)
    {
        if (_emotionResetCoroutine != null)
        {
            StopCoroutine(_emotionResetCoroutine);
            _emotionResetCoroutine = null;
        }

        _look.SetFacialExpression(emotion);

        if (duration > 0.0f && gameObject.activeInHierarchy)
            _emotionResetCoroutine = StartCoroutine(ResetAfter(duration, () => _look.SetFacialExpression(EmotionState.Neutral)));
    }

    private IEnumerator ResetAfter(float duration, Action reset)
    {
        yield return new WaitForSeconds(duration);
        reset();
    }

    public void ActivateBreathAndBlink(bool active)
    {
        _animation.ActivateBreathAndBlink(active);
    }

    public void StopAnimations()
    {
        _animation.Stop();
    }

    private AnimationClip ClipFor(CharacterState state)
    {
        var sitting = _pose == CharacterState.Sitting;
        switch (state)
        {
            case CharacterState.Sitting: return _clips.Idle_Sit;
            case CharacterState.Waving: return sitting ? _clips.Wave_Sit : _clips.Wave_Stand;
            case CharacterState.Applauding: return sitting ? _clips.Applaud_Sit : _clips.Applaud_Stand;
            case CharacterState.Nodding: return sitting ? _clips.Nod_Sit : _clips.Nod_Stand;
            case CharacterState.Shrugging: return sitting ? _clips.Shrug_Sit : _clips.Shrug_Stand;
            case CharacterState.Headshaking: return sitting ? _clips.No_Sit : _clips.No_Stand;
            case CharacterState.Signaling: return sitting ? _clips.Signal_Sit : _clips.Signal_Stand;
            case CharacterState.ThumbUp: return sitting ? _clips.ThumbUp_Sit : _clips.ThumbUp_Stand;
            default: return _clips.Idle_Stand;
        }
    }

    #endregion
}
