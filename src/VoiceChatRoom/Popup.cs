/*
 * A reusable modal popup configured by chaining calls. Init sets the Popup state and resets every
 * optional area, and the With methods fill in text, a hint, buttons and a countdown. Show(true)
 * makes the popup visible and starts any countdown. When a countdown reaches zero it runs its
 * callback, or clears the Popup state if there is none. Start registers only Hide with the state
 * machine, so setting the state does not by itself display the popup.
 */
using System.Collections;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom
{

    public class Popup : MonoBehaviour
    {

        [SerializeField]
        private TextMeshProUGUI _headline;

        [SerializeField]
        private TextMeshProUGUI _body;

        [Header("Hint")]
        [SerializeField]
        private GameObject _hintArea;
        [SerializeField]
        private TextMeshProUGUI _hintText;

        [Header("Timer")]
        [SerializeField]
        private GameObject _countdownArea;
        [SerializeField]
        private Slider _slider;
        /// <summary>
        /// Created by WithTimer but started only by Show(true); both Hide and Show stop it.
        /// </summary>
        private IEnumerator _countdownTimer;

        [Header("Buttons")]
        [SerializeField]
        private GameObject _buttonArea;

        [SerializeField]
        private Button _acceptButton;

        /// <summary>
        /// Replaced by each WithAcceptButton call. Init does not clear it, but it does hide the
        /// button.
        /// </summary>
        private Action _acceptCallback;

        [SerializeField]
        private TextMeshProUGUI _acceptButtonLabel;

        [SerializeField]
        private Button _declineButton;

        private Action _declineCallback;

        [SerializeField]
        private TextMeshProUGUI _declineButtonLabel;

        void Start()
        {
            Hide();
            VoiceChatStates[] activeStates = {VoiceChatStates.Popup};
            AddStatesAction(activeStates, null, null, null, Hide, this);
        }

        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

        public Popup Init()
        {
            SetState(VoiceChatStates.Popup);
            // The earlier popup's countdown ends here; only a WithTimer of this popup sets one.
            if (_countdownTimer != null) StopCoroutine(_countdownTimer);
            _countdownTimer = null;
            // Every optional area starts hidden, so only the areas a With call turns on are shown
            // for this popup.
            _buttonArea.SetActive(false);
            _countdownArea.SetActive(false);
            _hintArea.SetActive(false);
            _acceptButton.gameObject.SetActive(false);
            _declineButton.gameObject.SetActive(false);
            
            return this;
        }

        public Popup Show(bool show)
        {
            // Stopping before a possible restart keeps two copies of the countdown from running.
            if (_countdownTimer != null) StopCoroutine(_countdownTimer);
            if (show)
            {
                gameObject.SetActive(true);
                if (_countdownTimer != null) StartCoroutine(_countdownTimer);
            }
            else
            {
                gameObject.SetActive(false);
            }
            return this;
        }

        public void Hide()
        {
            if (_countdownTimer != null) StopCoroutine(_countdownTimer);
            gameObject.SetActive(false);
        }

        public Popup WithMessage(string headline, string bodytext)
        {
            _headline.text = headline;
            _body.text = bodytext;
            return this;
        }

        public Popup WithHint(string hint)
        {
            _hintArea.SetActive(true);
            _hintText.text = hint;
            return this;
        }

        public Popup WithAcceptButton(String labelButtonAccept, Action onAcceptButtonPressed)
        {
            _buttonArea.SetActive(true);
            _acceptCallback = onAcceptButtonPressed;
            _acceptButton.gameObject.SetActive(true);
            _acceptButtonLabel.text = labelButtonAccept;
            // Removing before adding keeps repeated calls from stacking listeners, so one click
            // invokes the callback once.
            _acceptButton.onClick.RemoveListener(AcceptButtonPressed);
            _acceptButton.onClick.AddListener(AcceptButtonPressed);
            return this;
        }

        public Popup WithDeclineButton(String labelButtonDecline, Action onDeclineButtonPressed)
        {
            _buttonArea.SetActive(true);
            _declineCallback = onDeclineButtonPressed;
            _declineButton.gameObject.SetActive(true);
            _declineButtonLabel.text = labelButtonDecline;
            _declineButton.onClick.RemoveListener(DeclineButtonPressed);
            _declineButton.onClick.AddListener(DeclineButtonPressed);
            return this;
        }

        private void AcceptButtonPressed()
        {
            // With no callback set, the click does nothing.
            _acceptCallback?.Invoke();
        }

        private void DeclineButtonPressed()
        {
            _declineCallback?.Invoke();
        }

        public Popup WithTimer(float timer, Action CallAfterTimer = null)
        {
            _countdownArea.SetActive(true);
            // Only one timer is kept; calling this again stops and replaces the earlier countdown.
            if (_countdownTimer != null) StopCoroutine(_countdownTimer);
            _countdownTimer = CountdownTimer(timer, CallAfterTimer);
            _slider.value = 1;
            return this;
        }

        private IEnumerator CountdownTimer(float timer, Action CallAfterTimer)
        {
            // The slider falls from 1 toward 0 by deltaTime / timer each frame, so it empties in
            // about timer seconds. With timer 5 at 60 frames per second, each step is about 0.0033
            // and the countdown takes some 300 frames. Time.deltaTime is scaled, so a time scale
            // of 0 stalls the countdown.
            for(float countdown = 1f; countdown > 0f; countdown -= Time.deltaTime/timer ){
                _slider.value = countdown;
                yield return null;
            }
            // Sets the slider to exactly 0, because the loop exits on the first value at or below
            // 0, and that value may be negative.
            _slider.value = 0;
            if ( CallAfterTimer != null )
                CallAfterTimer();
            else
                UnSetState(VoiceChatStates.Popup);
        }
    }
}
