using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;
using DG.Tweening;
using System;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Animator))]
public class CharacterAnimation : MonoBehaviour
{

    //Keep some references to built things so we can use it to control animation later
    private PlayableGraph _playableGraph;
    private AnimationPlayableOutput _playableOutput;

    private Animator _animator;

    /* Breath vars */
    private float _breathStrength = 0.025f; //keep private and hard code it, you rarely want read only behaviour changed.
    public bool AutoBreath = true;

    [SerializeField]
    private Transform _breatheBone_Spine;
    [SerializeField]
    private Transform _breatheBone_Neck;
    [SerializeField]
    private Transform _breatheBone_ArmL;
    [SerializeField]
    private Transform _breatheBone_ArmR;
    private float _breathFrequency; //the rate of the sine wave, we can use sin to simulate a breath without writing out keyframes (or using clips)
    private float _breath; //keep track of the breath so we can interpolate values, and scale it

    /* Blink vars */
    public bool AutoBlink = true;
    [SerializeField]
    private GameObject _facepart_eyes;
    /// <summary>
    /// Set to -1 so the first blink phase never matches it and always gets written.
    /// </summary>
    private int _currentBlinkPhase = -1;
    private int _blinkPhase;
    private float _blinkCooldown;  //this uses the same pattern as the breath, but with frames, without dotween, you can't interpolate ints (like the eyes)
    private MaterialPropertyBlock _propBlock;
    private Renderer _renderer; //We cache up the material property and renderer so we can interpolate values but it's OPTIONAL.

    private void Awake()
    {
        // Each character gets a rate between 2.8 and 3.8, so several characters in a scene don't
        // breathe in step.
        _breathFrequency = 3.0f + UnityEngine.Random.Range(-0.2f, 0.8f);

        _animator = GetComponentInChildren<Animator>();
    }

    private void LateUpdate()
    {
        if (AutoBreath)
        {
            // Breath stays in the range 0 to twice the strength, never negative. For example, with
            // strength 0.025, sin = 1 gives 0.05 and sin = -1 gives 0.
            _breath = _breathStrength + Mathf.Sin(Time.time * _breathFrequency) * _breathStrength;
            //Spine, Neck, Arms
            _breatheBone_Spine.localScale = Vector3.one + (Vector3.one * _breath);
            // The spine grows while the neck and arms shrink by the same amount, so the chest
            // seems to swell under a still head.
            _breatheBone_Neck.localScale = Vector3.one - (Vector3.one * _breath);
            _breatheBone_ArmL.localScale = Vector3.one - (Vector3.one * _breath);
            _breatheBone_ArmR.localScale = Vector3.one - (Vector3.one * _breath);

        }

        //Main blink argument
        if (AutoBlink)
        {

            if (_blinkCooldown > 0.0f)
            {
                _blinkCooldown -= Time.deltaTime;
                // Returning here leaves LateUpdate, so any code added below the blink block would
                // not run on cooldown frames.
                return;
            }

            // The next blink comes 1 to 6 seconds later. This is measured from when the blink
            // starts, not when it ends.
            _blinkCooldown = UnityEngine.Random.Range(1.0f, 6.0f);

            Blink();
        }
    }
    void Blink()
    {
        _blinkPhase = 1;

        // The int tween goes 1 to 3 in 0.2s, then yoyos back to 1, so one blink lasts 0.4s.
        DOTween.To(() =>
        {
            return _blinkPhase;
        }, x =>
        {
            _blinkPhase = x;
        }, 3, 0.2f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).OnUpdate(UpdateBlink);
    }

    //Cheap property for the eyes, called every blink
    public void UpdateBlink()
    {
        // This frame was already applied, so the material is not written again.
        if (_blinkPhase != _currentBlinkPhase) //We don't need to set the property all the time, we can just store teh blink states as we need to
        {

            SetMaterialProperty(_facepart_eyes, "_Style", _blinkPhase);

            _currentBlinkPhase = _blinkPhase;
        }
    }

    //if we want to continously change a material property, I recommend you cache up the material property and renderer first
    void SetMaterialProperty(GameObject gameObject, string property, int value)
    {
        _propBlock = new MaterialPropertyBlock();
        _renderer = gameObject.GetComponent<Renderer>();
        // Renderer.material makes a per-object material instance, so only this character's eyes
        // change.
        _renderer.material.SetInt(property, value);
    }


    private void OnDisable()
    {
        if (_playableGraph.IsValid()) //If there's nothing there, don't clean it up
        {
            _playableGraph.Destroy(); //Very important, unity NEEDS to cleanup this playable graph or it'll keep spitting out warnings
        }
    }

    public void ActivateBreathAndBlink(bool val)
    {
        AutoBlink = val;
        AutoBreath = val;
    }
    public void Stop()
    {
        if (_playableGraph.IsValid())
        {
            _playableGraph.Destroy();
        }
        // Stopping the clip also turns off idle breathing and blinking. Call
        // ActivateBreathAndBlink(true) to get them back.
        ActivateBreathAndBlink(false);
    }

    //Adjust playback speed
    public void SetSpeed(float speed)
    {
        // The graph must be valid, so call this only after Play has built it.
        _playableGraph.GetRootPlayable(0).SetSpeed(speed);
    }

    //Play a clip with a speed multiplier (does not interfere with breathing/blinking)
    public void Play(AnimationClip clip, float speed = 1.0f)
    {

        if (_animator == null)
        {
            // Play can run before Awake has cached the Animator, so it is fetched again if it is
            // missing.
            _animator = GetComponentInChildren<Animator>();
        }

        if (_playableGraph.IsValid())
        {
            // The old graph is destroyed before a new one is built, so only one graph drives the
            // Animator at a time.
            _playableGraph.Stop();
            _playableGraph.Destroy();
        }

        //Sets up the playable graph object, this line creates a bunch of playables and sets up the graph, which we can play, stop etc.
        AnimationPlayableUtilities.PlayClip(_animator, clip, out _playableGraph);

        SetSpeed(speed);
    }
}
