/*
 * Shows a speech bubble above a character's head and can play a downloaded audio clip with it.
 * Initialize must run first, because Update and UpdateBubblePos need the head transform and main
 * camera it stores. A static field records which instance last showed a bubble, so HideComment
 * acts on that instance whichever instance it is called on. DisplayRandomComment picks an entry
 * from the array given to InitComments and passes it to DisplayComment and PlayAudioURL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Analytics;
using UnityEngine.UI;


public class CharacterComment : MonoBehaviour
{
    [Serializable]
    public struct Comment
    {
        public string Text;
        public string AudioURL;
    }

    public string AnalyticsID { get; set; }

    public enum CommentType
    {
        Text,
        AudioURL,
        AudioClip
    }

    private Comment[] _comments;

    /// <summary>
    /// This field is static, so every instance shares it. It names the character whose bubble was
    /// shown last and is cleared when that bubble's fade-out completes.
    /// </summary>
    static private CharacterComment CurrentlyActiveComment;

    [SerializeField] private AudioSource _audioSource;

    [Header("Comment Bubble")]
    [SerializeField] private GameObject _commentBubble;
    [SerializeField] private RectTransform _commentBubbleTransform;
    [SerializeField] private CanvasGroup _commentBubbleCanvasGroup;
    [SerializeField] private TextMeshProUGUI _commentBubbleText;
    [SerializeField] private Transform _bubbleTip;


    private Transform _headTransform;
    private bool _isInitialized = false;

    /// <summary>
    /// The bubble anchor sits this many world units above the head position before it is projected
    /// to screen space.
    /// </summary>
    private const float BUBBLEOFFSET = 0.25f;
    Vector3 offset = new Vector3(0.0f, BUBBLEOFFSET, 0.0f);
    private bool _hasMic = false;

    private Camera _camera;

    /// <summary>
    /// The coroutine is kept so that a new comment, or HideComment, can stop a download that is
    /// still running.
    /// </summary>
    private IEnumerator _audioLoadingCoroutine = null;
    
    private void Start()
    {
    }

    public void Initialize(Transform headTransform)
    {
        // Repeat calls are ignored, so the first head transform and camera stay in use.
        if (_isInitialized)
        {
            return;
        }

        _headTransform = headTransform;
        _camera = Camera.main;

        _commentBubble.SetActive(false);
        _commentBubbleCanvasGroup.alpha = 0.0f;

        _isInitialized = true;
    }

    public void InitComments( Comment[] comments )
    {
        _comments = comments;
    }

    [Header("Mic Indicator")]
    [SerializeField] private GameObject _micIndicator;

    float _characterDirection = 0;
    public void SetCharacterDirection( float dir )
    {
        _characterDirection = dir;
    }

    public void DisplayComment(string comment, float delay=0)
    {
        
        CurrentlyActiveComment = this;        
        
        // Killing running fades without completing them stops an older fade-out, and its
        // OnComplete, from hiding this new bubble partway through.
        _commentBubbleCanvasGroup.DOKill(false);
        _commentBubbleCanvasGroup.alpha = 0.0f;

        if (_audioLoadingCoroutine != null)
        {
            StopCoroutine(_audioLoadingCoroutine);
        }
        
        if (_audioSource.isPlaying)
        {
            _audioSource.Stop();
        }
        
        // Display time grows with text length. For a 20-character comment the value is 1 + 20 ×
        // 0.1 = 3, so the fade-out starts 3 seconds after the fade-in starts.
        float durationMultipler = 1.0f + (comment.Length * 0.1f);        
        
        _commentBubbleText.text = comment;
        _commentBubble.SetActive(true);
        UpdateBubblePos();
        _commentBubbleCanvasGroup.DOFade(1.0f, 0.5f).SetDelay(delay);
        _commentBubbleCanvasGroup.DOFade(0.0f, 0.5f).SetDelay(delay + durationMultipler).OnComplete(() =>
            {
                _commentBubble.SetActive(false);
                // The shared field is cleared only if no other character has shown a bubble since
                // this one opened.
                if (CurrentlyActiveComment == this)
                {
                    CurrentlyActiveComment = null;
                }
            }
        );

        // The analytics event is sent only when an ID has been set; a null or empty ID skips it.
        if (AnalyticsID != null && AnalyticsID != "")
        {
            string eventName = "CommentClicked";
            
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                {"ID", AnalyticsID }
            });            
        }
        // The mic indicator follows the flag set by DisplayMic, whatever the state of the bubble.
        _micIndicator.SetActive(_hasMic);
            
    }
    
    public void HideComment()
    {
        if (CurrentlyActiveComment != null)
        {
            CurrentlyActiveComment._commentBubbleCanvasGroup.DOKill(false);
            CurrentlyActiveComment._commentBubbleCanvasGroup.alpha = 0.0f;

            if (CurrentlyActiveComment._audioLoadingCoroutine != null)
            {
                CurrentlyActiveComment.StopCoroutine(CurrentlyActiveComment._audioLoadingCoroutine);
            }

            if (CurrentlyActiveComment._audioSource.isPlaying)
            {
                CurrentlyActiveComment._audioSource.Stop();
            }
            
            CurrentlyActiveComment._commentBubble.SetActive(false);
            CurrentlyActiveComment._micIndicator.SetActive(CurrentlyActiveComment._hasMic);
        }
    }
    
    public void DisplayMic(bool showMic)
    {            
        _hasMic = showMic;
        _micIndicator.SetActive(_hasMic);            
    }

    public void PlayAudioURL(string audioUrl)
    {
        _audioLoadingCoroutine = GetAudioClip(audioUrl);
        StartCoroutine(_audioLoadingCoroutine);
    }

    public void DisplayRandomComment()
    {
        if (_comments != null && _comments.Length > 0)
        {
            int commentIndex = UnityEngine.Random.Range(0, _comments.Length);

            // Text and audio are checked separately, so one entry can show a bubble, play a clip,
            // or both.
            if (_comments[commentIndex].Text != "")
            {
                DisplayComment(_comments[commentIndex].Text);
            }
            if (_comments[commentIndex].AudioURL != "")
            {
                PlayAudioURL(_comments[commentIndex].AudioURL);
            }
        }
    }


    void Update()
    {
        if ( !_isInitialized)
        {
            return;
        }

        // The position is refreshed every frame while either the bubble or the mic indicator is
        // active.
        if (_commentBubble.activeSelf || _micIndicator.activeSelf)
        {
            UpdateBubblePos();
        }
    }

    void UpdateBubblePos()
    {
        // WorldToScreenPoint returns pixel coordinates, which are assigned directly as the
        // bubble's position, so the bubble tracks the head on screen.
        Vector3 position = _camera.WorldToScreenPoint(_headTransform.position + offset);
        _commentBubbleTransform.position = position;
    }

    IEnumerator GetAudioClip(string url)
    {
        Debug.Log("Getting clip " + url);

        using UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error + " " + url);
        }
        else
        {
            // A new clip replaces (and frees) the current one only after a successful download. On
            // failure, the error is only logged.
            Destroy(_audioSource.clip);
            _audioSource.clip = DownloadHandlerAudioClip.GetContent(www);
            _audioSource.Play();
        }
    }
    
}
