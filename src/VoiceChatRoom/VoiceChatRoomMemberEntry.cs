/*
 * Shows one member's row in the room UI: name, character portrait, a talking indicator and a state
 * banner icon. Initialize stores the member's data and must be called before PlayfabID or
 * UpdateInfo are used. UpdateInfo is called from outside. It checks the Vivox transmitting session
 * for this member, then chooses the banner's visibility and icon from the room phase and from
 * whether this member is the current speaker or feedback giver.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VivoxUnity;

namespace VoiceChatRoom
{
    public class VoiceChatRoomMemberEntry : MonoBehaviour
    {
        /// <summary>
        /// Reads from the data passed to Initialize.
        /// </summary>
        public string PlayfabID { get { return _playerData.PlayfabID; }}
        
        [SerializeField] private TextMeshProUGUI _memberName;
        
        [SerializeField] private CharacterPortrait _portrait;
        [SerializeField] private Image _stateBannerIcon;
        [SerializeField] private GameObject _stateBanner;
        [SerializeField] private GameObject _talkIndicator;
        
        [SerializeField] private Sprite _spriteMicOff;
        [SerializeField] private Sprite _spriteMicOn;
        
        [SerializeField] private Sprite _spriteMic;
        [SerializeField] private Sprite _spriteSpeakerOn;
        [SerializeField] private Sprite _spriteSpeakerOff;
        
        [SerializeField] private Sprite _giveFeedback;

        private PlayerData _playerData;

        public void Initialize(PlayerData playerData)
        {
            _playerData = playerData;
            
            _memberName.text = playerData.DisplayName;

            // Without a stored look, the portrait keeps whatever it shows by default.
            if (!string.IsNullOrEmpty(playerData.CharacterLook))
            {
                SetLook(playerData.CharacterLook);
            }
        }
        
        public void SetLook(string characterLook)
        {
            // The look string is stored in the entry's own copy of the player data and then
            // deserialized for the portrait.
            _playerData.CharacterLook = characterLook;
            _portrait.SetLook(CharacterLook.CharacterLookDefinition.DeserializeFromString(characterLook), default);
        }

        public void UpdateInfo()
        {
            // The mic shows off until the member is found in the transmitting voice session.
            var micIsOff = true;
            var talkingLevel = 0f;

            var vivoxVoiceLogic = VivoxVoiceManager.Instance;

            if (vivoxVoiceLogic.TransmittingSession != null)
            {
                foreach (var participant in vivoxVoiceLogic.TransmittingSession.Participants)
                {
                    if (participant.Account.Name == _playerData.PlayfabID)
                    {
                        // Finding the member in the session is enough to count the mic as on,
                        // whether or not speech is detected.
                        micIsOff = false;
                        talkingLevel = participant.SpeechDetected ? 1f : 0f;
                    }
                }
            }

            // talking
            _talkIndicator.SetActive(talkingLevel > 0f);

            // Both checks compare IDs with the shared room state, so a member can be speaker,
            // feedback giver, both or neither.
            var isCurrentPlayer = VoiceChatRoomData.CurrentRoomState.CurrentPlayer == _playerData.PlayfabID;
            var isCurrentFeedbackPlayer = VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer == _playerData.PlayfabID;
            
            switch (VoiceChatRoomData.CurrentRoomState.Phase)
            {
                case RoomPhase.PreMeeting:
                case RoomPhase.MeetingFinished:
                    
                    // Before and after the meeting, every member shows a banner that only reflects
                    // whether their mic is connected.
                    _stateBanner.SetActive(true);

                    if (micIsOff)
                    {
                        _stateBannerIcon.sprite = _spriteMicOff;
                    }
                    else
                    {
                        _stateBannerIcon.sprite = _spriteMic;
                    }
                    
                    break;

                case RoomPhase.LightningRound:

                    // In lightning rounds, only the current speaker shows the banner.
                    _stateBanner.SetActive(isCurrentPlayer);

                    if (micIsOff)
                    {
                        _stateBannerIcon.sprite = _spriteMicOff;
                    }
                    else
                    {
                        _stateBannerIcon.sprite = _spriteMic;
                    }

                    break;

                case RoomPhase.ExchangeRound:

                    // Free-flow exchange behaves like the pre-meeting case: the banner is shown
                    // for everyone and reflects mic status. The break skips the turn-based logic
                    // below.
                    if (VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow)
                    {
                        _stateBanner.SetActive(true);

                        if (micIsOff)
                        {
                            _stateBannerIcon.sprite = _spriteMicOff;
                        }
                        else
                        {
                            _stateBannerIcon.sprite = _spriteMic;
                        }
                        break;
                    }

                    _stateBanner.SetActive(isCurrentPlayer || isCurrentFeedbackPlayer);

                    // When a member is both speaker and feedback giver, the feedback icon wins.
                    _stateBannerIcon.sprite = isCurrentFeedbackPlayer ? _giveFeedback : _spriteMic;

                    break;
                
                case RoomPhase.FinishingRound:

                    _stateBanner.SetActive(isCurrentPlayer);

                    // In finishing rounds the mic sprite is used whether or not the mic is
                    // connected.
                    _stateBannerIcon.sprite = _spriteMic;
                    
                    break;
                
                case RoomPhase.PreLightningRound:
                case RoomPhase.PreExchangeRound:
                case RoomPhase.PreFinishingRound:
                    
                    // During the Pre phases, no banner is shown. Phases with no case here leave
                    // the banner as it was.
                    _stateBanner.SetActive(false);
                    break;
            }


        }
    }
}
