/*
 * Drives the talk controls of a voice chat room with turns and feedback. Start wires each button
 * to a VoiceChatManager call or to VivoxVoiceManager muting, hides the panel, and passes Show and
 * Hide to the VoiceChatStates state machine for InsideRoom, with this object as owner. While the
 * panel is active, Update polls the shared VoiceChatRoomData.CurrentRoomState every frame. From
 * the room phase and the current speaker's state it sets the prompt text, which controls are
 * visible and whether muting can be used.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VoiceChatRoom
{
    public class VoiceChatTalkTools : MonoBehaviour
    {
        /// <summary>
        /// Rewritten every frame by Update, except where no ExchangeRound condition matches, in
        /// which case it keeps its last text.
        /// </summary>
        [SerializeField] private Text TalkPromptText;
        [SerializeField] private Button AcceptMikeButton;
        [SerializeField] private Button PassMikeButton;
        [SerializeField] private Button MuteButton;
        [SerializeField] private Button UnmuteButton;

        /// <summary>
        /// These feedback controls are only ever shown during RoomPhase.ExchangeRound; every other
        /// phase hides them.
        /// </summary>
        [SerializeField] private Button AcceptFeedbackButton;
        [SerializeField] private Button DeclineFeedbackButton;
        [SerializeField] private Button WantToGiveFeedbackButton;
        [SerializeField] private Button NoMoreFeedbackButton;
        [SerializeField] private Button EndFeedbackButton;

        /// <summary>
        /// Every serialized button must be assigned in the inspector, or AddListener throws here
        /// and nothing below runs.
        /// </summary>
        void Start()
        {
            AcceptMikeButton.onClick.AddListener(AcceptMikeClicked);
            PassMikeButton.onClick.AddListener(PassMikeButtonClicked);
            MuteButton.onClick.AddListener(MuteButtonClicked);
            UnmuteButton.onClick.AddListener(UnmuteButtonClicked);

            AcceptFeedbackButton.onClick.AddListener(AcceptFeedbackButtonClicked);
            DeclineFeedbackButton.onClick.AddListener(DeclineFeedbackButtonClicked);
            WantToGiveFeedbackButton.onClick.AddListener(WantToGiveFeedbackButtonClicked);
            NoMoreFeedbackButton.onClick.AddListener(NoMoreFeedbackButtonClicked);
            EndFeedbackButton.onClick.AddListener(EndFeedbackButtonClicked);

            // Hiding before the state machine registration leaves the panel inactive until Show is
            // called; since Unity skips Update on inactive objects, the polling below stops while
            // it is hidden.
            Hide();
            CALMENO.MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.InsideRoom }, null, null, Show, Hide, this);
        }

        /// <summary>
        /// Drops every callback registered with this owner, so the state machine will not call Show
        /// or Hide on a destroyed object.
        /// </summary>
        private void OnDestroy()
        {
            CALMENO.MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        private void WantToGiveFeedbackButtonClicked()
        {
            VoiceChatManager.WantToGiveFeedback();
        }
        private void EndFeedbackButtonClicked()
        {
            VoiceChatManager.EndFeedback();
        }

        /// <summary>
        /// Calls the same PassMike as the pass button; the speaker uses it to stop waiting for or
        /// refuse further feedback.
        /// </summary>
        private void NoMoreFeedbackButtonClicked()
        {
            VoiceChatManager.PassMike();
        }

        /// <summary>
        /// false declines the pending feedback request; AcceptFeedbackButtonClicked sends true for
        /// the same request.
        /// </summary>
        private void DeclineFeedbackButtonClicked()
        {
            VoiceChatManager.AcceptDeclineFeedback(false);
        }

        private void AcceptFeedbackButtonClicked()
        {
            VoiceChatManager.AcceptDeclineFeedback(true);
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Only flips the Muted flag; on the next frame Update swaps which of the mute and unmute
        /// buttons is visible.
        /// </summary>
        private void UnmuteButtonClicked()
        {
            VivoxVoiceManager.Instance.Muted = false;
        }

        private void MuteButtonClicked()
        {
            VivoxVoiceManager.Instance.Muted = true;
        }

        private void PassMikeButtonClicked()
        {
            VoiceChatManager.PassMike();
        }

        private void AcceptMikeClicked()
        {
            VoiceChatManager.AcceptMike();
        }

        /// <summary>
        /// Each phase case sets every button, so nothing left over from an earlier phase stays
        /// visible; a phase not listed here leaves the controls as they were.
        /// </summary>
        void Update()
        {
            var muted = VivoxVoiceManager.Instance.Muted;
            MuteButton.gameObject.SetActive(!muted);
            UnmuteButton.gameObject.SetActive(muted);
            // True when the local player is the room's current speaker.
            var itsMyTurn = VoiceChatRoomData.CurrentRoomState.CurrentPlayer == VoiceChatRoomData.LocalPlayerPlayfabID;
            // CurrentPlayerState belongs to the current speaker, not the local player, so it only
            // means the local player holds the mike when combined with itsMyTurn.
            var iHaveMike = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking;
            switch (VoiceChatRoomData.CurrentRoomState.Phase)
            {
                // Free-talk phases: muting is open to everyone and all turn and feedback buttons
                // are hidden.
                case RoomPhase.PreMeeting:
                case RoomPhase.MeetingFinished:
                    TalkPromptText.text = "Everyone can talk freely now";
                    MuteButton.interactable = true;
                    UnmuteButton.interactable = true;
                    AcceptMikeButton.gameObject.SetActive(false);
                    PassMikeButton.gameObject.SetActive(false);
                    AcceptFeedbackButton.gameObject.SetActive(false);
                    DeclineFeedbackButton.gameObject.SetActive(false);
                    WantToGiveFeedbackButton.gameObject.SetActive(false);
                    NoMoreFeedbackButton.gameObject.SetActive(false);
                    EndFeedbackButton.gameObject.SetActive(false);
                    break;
                // Phases before a round: the prompt is cleared, muting is locked and every other
                // button is hidden.
                case RoomPhase.PreLightningRound:
                case RoomPhase.PreExchangeRound:
                case RoomPhase.PreFinishingRound:
                    TalkPromptText.text = "";
                    MuteButton.interactable = false;
                    UnmuteButton.interactable = false;
                    AcceptMikeButton.gameObject.SetActive(false);
                    PassMikeButton.gameObject.SetActive(false);
                    AcceptFeedbackButton.gameObject.SetActive(false);
                    DeclineFeedbackButton.gameObject.SetActive(false);
                    WantToGiveFeedbackButton.gameObject.SetActive(false);
                    NoMoreFeedbackButton.gameObject.SetActive(false);
                    EndFeedbackButton.gameObject.SetActive(false);
                    break;
                // Strict turns. For example, if the local player is the speaker and the state is
                // not Talking, Accept and Pass show and muting is locked. Once the state is
                // Talking, Accept hides and muting unlocks. Every other player sees only the
                // listen prompt.
                case RoomPhase.LightningRound:
                case RoomPhase.FinishingRound:
                    if (itsMyTurn && iHaveMike)
                    {
                        TalkPromptText.text = "You have the microphone.";
                    }
                    else if (itsMyTurn)
                    {
                        TalkPromptText.text = "It is your turn now, do you want to talk?";
                    }
                    else
                    {
                        TalkPromptText.text = "You can only listen right now.";
                    }

                    MuteButton.interactable = itsMyTurn && iHaveMike;
                    UnmuteButton.interactable = itsMyTurn && iHaveMike;
                    AcceptMikeButton.gameObject.SetActive(itsMyTurn && !iHaveMike);
                    PassMikeButton.gameObject.SetActive(itsMyTurn);
                    AcceptFeedbackButton.gameObject.SetActive(false);
                    DeclineFeedbackButton.gameObject.SetActive(false);
                    WantToGiveFeedbackButton.gameObject.SetActive(false);
                    NoMoreFeedbackButton.gameObject.SetActive(false);
                    EndFeedbackButton.gameObject.SetActive(false);
                    break;
                case RoomPhase.ExchangeRound:
                    // The first four flags test the same CurrentPlayerState, so at most one of
                    // them is true.
                    var iAmPreTalking = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk;
                    var nobodyGaveFeedback = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackWaiting;
                    var somebodyWantsFeedback = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackAllowDisallow;
                    var isReceivingFeedback = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback;
                    // True when the local player is the one giving or asking to give feedback to
                    // the speaker.
                    var myFeedback = VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer == VoiceChatRoomData.LocalPlayerPlayfabID;

                    // Checked before the turn so that during PreTalk every player, not just the
                    // speaker, gets the offer to take the mike.
                    if (iAmPreTalking)
                    {
                        TalkPromptText.text = "Anybody can have the microphone now. Do you want to talk?";
                    }
                    else if (itsMyTurn)
                    {
                        if (iHaveMike)
                        {
                            TalkPromptText.text = "You have the microphone.";
                        }
                        else if (nobodyGaveFeedback)
                        {
                            TalkPromptText.text = "Waiting for feedback...";
                        }
                        else if (somebodyWantsFeedback || isReceivingFeedback)
                        {
                            // Looks up the feedback player's display name; if no member matches, a
                            // generic wording is used instead.
                            if (VoiceChatRoomData.TryGetMember(VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer,
                                out var data))
                            {
                                if (somebodyWantsFeedback)
                                {
                                    TalkPromptText.text = $"{data.DisplayName} wants to give feedback, allow?";
                                }
                                else
                                {
                                    TalkPromptText.text = $"Receiving feedback from {data.DisplayName}. You can both talk now.";
                                }
                            }
                            else
                            {
                                if (somebodyWantsFeedback)
                                {
                                    TalkPromptText.text = $"someone wants to give feedback, allow?";
                                }
                                else
                                {
                                    TalkPromptText.text = $"Receiving feedback. You can both talk now.";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Listeners: what they see depends on the speaker's state and on whether
                        // they are the feedback player.
                        if (iHaveMike)
                        {
                            TalkPromptText.text = "You can only listen right now.";
                        }
                        else if (nobodyGaveFeedback)
                        {
                            TalkPromptText.text = "Do you want to give feedback?";
                        }
                        else if (somebodyWantsFeedback || isReceivingFeedback)
                        {
                            if (myFeedback)
                            {
                                if (somebodyWantsFeedback)
                                {
                                    TalkPromptText.text = $"Waiting for speaker to accept your feedback.";
                                }
                                else
                                {
                                    TalkPromptText.text = $"You can give your feedback now. You can both talk.";
                                }
                            }
                            else
                            {
                                TalkPromptText.text = $"Speaker is receiving feedback right now.";
                            }
                        }
                    }

                    // && binds tighter than ||. Muting unlocks for the speaker while Talking or
                    // receiving feedback, and for the feedback player while ReceivingFeedback,
                    // because both may talk then. For example, a local feedback player with
                    // ReceivingFeedback gets false from the first term and true from the second.
                    MuteButton.interactable = (itsMyTurn && (iHaveMike || isReceivingFeedback) || (myFeedback && isReceivingFeedback));
                    UnmuteButton.interactable = (itsMyTurn && (iHaveMike || isReceivingFeedback) || (myFeedback && isReceivingFeedback));
                    // During PreTalk the accept button is shown to everyone, in line with the
                    // prompt above.
                    AcceptMikeButton.gameObject.SetActive(iAmPreTalking);
                    // The speaker can pass while holding the mike or before taking it in PreTalk.
                    PassMikeButton.gameObject.SetActive(itsMyTurn && (iHaveMike || iAmPreTalking));
                    // Accept and decline appear together, only for the speaker while a feedback
                    // request is pending.
                    AcceptFeedbackButton.gameObject.SetActive(itsMyTurn && somebodyWantsFeedback);
                    DeclineFeedbackButton.gameObject.SetActive(itsMyTurn && somebodyWantsFeedback);
                    // Only listeners may ask to give feedback, and only while the speaker is
                    // waiting for it.
                    WantToGiveFeedbackButton.gameObject.SetActive(!itsMyTurn && nobodyGaveFeedback);
                    // Lets the speaker close feedback either while waiting for it or instead of
                    // answering a request.
                    NoMoreFeedbackButton.gameObject.SetActive(itsMyTurn && (nobodyGaveFeedback || somebodyWantsFeedback));
                    // Either side of an active feedback exchange can end it.
                    EndFeedbackButton.gameObject.SetActive((itsMyTurn || myFeedback) && isReceivingFeedback);
                    break;
            }
        }
    }
}
