/*
 * Drives the in-room voice chat HUD: the talk prompt, microphone and feedback buttons, mute
 * toggle, meeting countdown clock and emote bar. Start connects each button to a handler that
 * forwards to VoiceChatManager or VivoxVoiceManager. It also registers show and hide callbacks
 * with MultiStateMachine so the panel, unmute hint and clock button follow the VoiceChatStates,
 * and OnDestroy removes them by owner. Every frame, Update reads the shared VoiceChatRoomData
 * (current player, player state, phase, server time) and the mute flag, then recomputes which
 * controls are visible and interactable, so control visibility is derived rather than stored. The
 * clock state and the emote expansion are the only state kept between frames.
 */
using CALMENO;
using static CharacterLook;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities.UI;
using Utilities.Localization;

namespace VoiceChatRoom
{
	/// <summary>
	/// The panel starts hidden and is shown only through the state callbacks registered in Start;
	/// while it is inactive, Update does not run.
	/// </summary>
	public class VoiceChatControls : MonoBehaviour
	{
		// Talk Prompt
		[SerializeField] private TextMeshProUGUI TalkPromptText = null;
		[SerializeField] private GameObject TalkPromptArea      = null;

		// Controls - Bottom
		[SerializeField] private RectTransform BottomControls         = null;
		[SerializeField] private Button AcceptMikeButton              = null;
		[SerializeField] private Button PassMikeButton                = null;
		[SerializeField] private Button MuteButton                    = null;
		[SerializeField] private Button UnmuteButton                  = null;
		[SerializeField] private GameObject UnmuteHint                = null;
		[SerializeField] private Button AcceptFeedbackButton          = null;
		[SerializeField] private Button DeclineFeedbackButton         = null;
		[SerializeField] private Button WantToGiveFeedbackButton      = null;
		[SerializeField] private Button NoMoreFeedbackButton          = null;
		[SerializeField] private Button EndFeedbackButton             = null;

		// Controls - Top
		[Header("Options")]
		[SerializeField] private Button _optionsButton                = null;
		
		[Header("Clock")]
		[SerializeField] private Button _globalClockButton            = null;
		[SerializeField] private Image _globalClockBG                 = null;
		[SerializeField] private TextMeshProUGUI _globalClockText     = null;
		[SerializeField] private GameObject _globalClockHint          = null;
		[SerializeField] private CALMENO.SimpleAudioClip Clip_PhaseChange  = null;

		// Emotion Bar top Right
		[Header("Emote Reactions")]
		[SerializeField] private GameObject _emotionArea        = null;
		[SerializeField] private CharacterPortrait _portrait    = null;
		[SerializeField] private Button      _emoteButton_More  = null;
		[SerializeField] private Image       _emoteImage_More   = null;
		[SerializeField] private GameObject  _moreEmotes        = null;
		[SerializeField] private Button      _emoteButton_Nod   = null;
		[SerializeField] private Button      _emoteButton_Wave  = null;
		[SerializeField] private Button      _emoteButton_Applaud = null;
		[SerializeField] private Button      _emoteButton_ThumbUp = null;
		[SerializeField] private Button      _emoteButton_No      = null;
		[SerializeField] private Button      _emoteButton_Signal  = null;
		[SerializeField] private Button      _emoteButton_emoticon0 = null;
		[SerializeField] private Button      _emoteButton_emoticon1 = null;
		[SerializeField] private Button      _emoteButton_emoticon2 = null;
		[SerializeField] private Button      _emoteButton_emoticon3 = null;
		[SerializeField] private Button      _emoteButton_emoticon4 = null;

		/// <summary>
		/// Whether the extra emote buttons are open; the More button flips it and ShowMoreEmotes
		/// writes it directly.
		/// </summary>
		private bool              _moreEmotesExpanded           = false;
		/// <summary>
		/// Captured in Start, but only its x is reused: ShowMoreEmotes replaces y with fixed
		/// values.
		/// </summary>
		private Vector3            _bottomControlsDefaultPosition = Vector3.zero;

		[SerializeField] private ColorTheme _theme        = null;

		/// <summary>
		/// Starts at Normal, so a first Update in normal time returns early from SetClockState and
		/// the background keeps its inspector color until a Warning-to-Normal change.
		/// </summary>
		private ClockState  _currentClockState         = ClockState.Normal;
		
		private void Start()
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
			_optionsButton.onClick.AddListener(OpenOptions);
			_globalClockButton.onClick.AddListener(ToggleClock);

			_emoteButton_More.onClick.AddListener(EmoteButtonPressed_More);

			// Each lambda captures a fixed emotion value, so all emote buttons share
			// EmoteButtonPressed.
			_emoteButton_Nod.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Nodding);
			});
			_emoteButton_Wave.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Wave);
			});
			_emoteButton_Applaud.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Applaud);
			});
			_emoteButton_No.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.No);
			});
			_emoteButton_Signal.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Signal);
			});
			_emoteButton_ThumbUp.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.ThumbUp);
			});
			_emoteButton_emoticon0.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Emoticon0);
			});
			_emoteButton_emoticon1.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Emoticon1);
			});
			_emoteButton_emoticon2.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Emoticon2);
			});
			_emoteButton_emoticon3.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Emoticon3);
			});
			_emoteButton_emoticon4.onClick.AddListener(() =>
			{
				EmoteButtonPressed(ChatMemberEmotions.Emoticon4);
			});

			// Must be read before ShowMoreEmotes(false) moves BottomControls; otherwise the stored
			// x would still be zero and the controls would jump sideways.
			_bottomControlsDefaultPosition = BottomControls.anchoredPosition;
			ShowMoreEmotes(false);

			// Deactivates the panel; the InsideRoom registration below calls Show and Hide as that
			// state is entered and left.
			Hide();
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] {VoiceChatStates.InsideRoom},  null, null, Show, Hide, this);
			// The returned bool is applied to UnmuteHint below as the hint's starting visibility.
			bool showUnmuteHintAtStart = MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] {VoiceChatStates.PreMeeting}, null, null, () => { UnmuteHint.SetActive(true); }, () => { UnmuteHint.SetActive(false); }, this);
			// Here the states go in the third argument; the first callback hides the clock button
			// and the second shows it again, and the returned flag sets its starting visibility.
			bool skipTimerAtStart = MultiStateMachine<VoiceChatStates>.AddStatesAction(null,  null, new VoiceChatStates[] {VoiceChatStates.PreMeeting, VoiceChatStates.MeetingOver}, () => { _globalClockButton.gameObject.SetActive(false); }, () => {_globalClockButton.gameObject.SetActive(true); }, this);
			_globalClockButton.gameObject.SetActive(!skipTimerAtStart);
			UnmuteHint.SetActive(showUnmuteHintAtStart);

			// The clock hint begins hidden; only a switch to Warning turns it on.
			_globalClockHint.SetActive(false);
		}

		private void OnDestroy()
		{
			// Drops every callback registered with this as owner, so the state machine does not
			// call Show or Hide on a destroyed object.
			MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
		}

		public void SetPortraitLook(string look)
		{
			// The look arrives as a serialized string and is parsed before being applied to the
			// portrait.
			_portrait.SetLook(CharacterLookDefinition.DeserializeFromString(look));
		}

		/// <summary>
		/// The timer and mute buttons are refreshed before the phase switch, so they update even in
		/// phases the switch leaves untouched.
		/// </summary>
		private void Update()
		{
			// Update mute-button states
			bool isMuted = VivoxVoiceManager.Instance.Muted;
			// Exactly one of the two mute buttons is visible, and the state is read each frame, so
			// a mute change made elsewhere shows up here.
			MuteButton.gameObject.SetActive(!isMuted);
			UnmuteButton.gameObject.SetActive(isMuted);

			// Update current controls-by-state
			bool localPlayerActive = VoiceChatRoomData.CurrentRoomState.CurrentPlayer == VoiceChatRoomData.LocalPlayerPlayfabID;
			// The player state belongs to the room's current player, so localPlayerTalking means
			// the local player is talking only when combined with localPlayerActive.
			bool localPlayerTalking = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking;

			// Update Timer
			int secondsPast           = (int) (VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.StartTime);
			// Example: with 3600 total and 3300 seconds elapsed, 300 remain, which is under 360,
			// so the clock switches to Warning and uses the MMSS format; with 3000 elapsed, 600
			// remain and it stays Normal, using HHMM plus an h suffix.
			int secondsRemaining      = VoiceChatRoomData.Settings.TotalMeetingDuration - secondsPast;
			// Six minutes. SetClockState is called every frame, but it ignores repeats.
			if (secondsRemaining < (6 * 60))
			{
				SetClockState(ClockState.Warning);
				// When the meeting overruns, secondsRemaining goes negative; the clamp holds the
				// display at zero.
				_globalClockText.text = CarrotHelper.SecondsToClockStringMMSS( Mathf.Clamp(secondsRemaining, 0, int.MaxValue)) + "";
			}
			else
			{
				SetClockState(ClockState.Normal);
				_globalClockText.text = CarrotHelper.SecondsToClockStringHHMM( Mathf.Clamp(secondsRemaining, 0, int.MaxValue)) + "h";
			}
			
			switch (VoiceChatRoomData.CurrentRoomState.Phase)
			{
				// Phases not listed leave the prompt and buttons as they were last frame.
				default:
					{
						return;
					}
				// Free talk: anyone may toggle mute, there are no turn or feedback buttons, and
				// emotes are available.
				case RoomPhase.PreMeeting:
				case RoomPhase.MeetingFinished:
					{
						TalkPromptArea.SetActive(true);
						TalkPromptText.text = Localizer.Instance["Hint_FreiSprechen"];

						MuteButton.interactable    = true;
						UnmuteButton.interactable  = true;
						AcceptMikeButton.gameObject.SetActive(false);
						PassMikeButton.gameObject.SetActive(false);

						AcceptFeedbackButton.gameObject.SetActive(false);
						DeclineFeedbackButton.gameObject.SetActive(false);
						WantToGiveFeedbackButton.gameObject.SetActive(false);
						NoMoreFeedbackButton.gameObject.SetActive(false);
						EndFeedbackButton.gameObject.SetActive(false);

						_emotionArea.SetActive(true);

					}
					break;

				// Transition phases: the prompt, emotes and all turn buttons are hidden, and the
				// mute buttons are locked.
				case RoomPhase.PreLightningRound:
				case RoomPhase.PreExchangeRound:
				case RoomPhase.PreFinishingRound:
					{
						TalkPromptText.text = "";
						TalkPromptArea.SetActive(false);

						MuteButton.interactable    = false;
						UnmuteButton.interactable  = false;
						AcceptMikeButton.gameObject.SetActive(false);
						PassMikeButton.gameObject.SetActive(false);
						
						AcceptFeedbackButton.gameObject.SetActive(false);
						DeclineFeedbackButton.gameObject.SetActive(false);
						WantToGiveFeedbackButton.gameObject.SetActive(false);
						NoMoreFeedbackButton.gameObject.SetActive(false);
						EndFeedbackButton.gameObject.SetActive(false);

						_emotionArea.SetActive(false);
					}
					break;

				// Turn-based rounds: the prompt distinguishes a talking current player, a current
				// player who has not started, and listeners.
				case RoomPhase.LightningRound:
				case RoomPhase.FinishingRound:
					{
						TalkPromptArea.SetActive(true);
						if (localPlayerActive && localPlayerTalking)
						{
							TalkPromptText.text = Localizer.Instance["Hint_DuHastDasWort"];
						}
						else if (localPlayerActive)
						{
							TalkPromptText.text = Localizer.Instance["Hint_AnDerReiheWasSagen"];
						}
						else
						{
							TalkPromptText.text = Localizer.Instance["Hint_NurZuhoeren"];
						}

						// Only the current player, once talking, can change mute here.
						MuteButton.interactable   = localPlayerActive && localPlayerTalking;
						UnmuteButton.interactable = localPlayerActive && localPlayerTalking;

						// Accept appears only before the current player starts talking, while Pass
						// stays visible for the whole turn.
						AcceptMikeButton.gameObject.SetActive(localPlayerActive && !localPlayerTalking);
						PassMikeButton.gameObject.SetActive(localPlayerActive);

						AcceptFeedbackButton.gameObject.SetActive(false);
						DeclineFeedbackButton.gameObject.SetActive(false);
						WantToGiveFeedbackButton.gameObject.SetActive(false);
						NoMoreFeedbackButton.gameObject.SetActive(false);
						EndFeedbackButton.gameObject.SetActive(false);
						_emotionArea.SetActive(true);
					}
					break;

				case RoomPhase.ExchangeRound:
					{
						// The turn-based exchange with feedback; the free-flow setting falls
						// through to the same layout as free talk.
						if (!VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow)
						{
							TalkPromptArea.SetActive(true);
							// These flags read the shared current-player state, so despite their
							// names they hold for every client; localPlayerActive and
							// isFeedbackPlayer are what tie them to the local player.
							bool localPlayerIsChoosing = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk;
							bool localFeedbackWaiting = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackWaiting;
							bool localFeedbackPlayerIsAllowingToFeedback = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackAllowDisallow;
							bool isReceivingFeedback = VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback;
							bool isFeedbackPlayer = VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer == VoiceChatRoomData.LocalPlayerPlayfabID;
						
							// Update Top Message
							if (localPlayerIsChoosing)
							{
								// During PreTalk everyone gets the same hint, whether or not they
								// are the current player.
								TalkPromptText.text = Localizer.Instance["Hint_AlleKoennenMeldenWasSagen"];
							}
							else if (localPlayerActive)
							{
								// Messages for the current player, who may be talking, waiting for
								// feedback offers, deciding on an offer, or receiving feedback.
								if(localPlayerTalking)
								{
									TalkPromptText.text = Localizer.Instance["Hint_DuHastDasWort"];
								}
								else if(localFeedbackWaiting)
								{
									TalkPromptText.text = Localizer.Instance["Hint_WarteAufRueckmeldungen"];
								}
								else if(localFeedbackPlayerIsAllowingToFeedback || isReceivingFeedback)
								{
									PlayerData feedbackPlayer;
									// The feedback giver is looked up only for their display name;
									// if the lookup fails, generic texts without a name are used.
									bool playerExists = VoiceChatRoomData.TryGetMember(VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer, out feedbackPlayer);
									if (playerExists)
									{
										if(localFeedbackPlayerIsAllowingToFeedback)
										{
											// The giver's name is placed between two localized
											// halves, separated by spaces.
											TalkPromptText.text = Localizer.Instance["Hint_WillstDuRueckmeldungenVonXYZulassen1"] + " " + feedbackPlayer.DisplayName + " " + Localizer.Instance["Hint_WillstDuRueckmeldungenVonXYZulassen2"];
										}
										else
										{
											TalkPromptText.text = Localizer.Instance["Hint_RueckmeldungVonXYBeideSprechen1"] + " " + feedbackPlayer.DisplayName + ". " + Localizer.Instance["Hint_RueckmeldungVonXYBeideSprechen2"];
										}
									}
									else
									{
										// This case should never happen, as everyone leaving the room will end feedback
										if(localFeedbackPlayerIsAllowingToFeedback)
										{
											TalkPromptText.text = Localizer.Instance["Hint_RueckmeldungZulassen"];
										}
										else
										{
										TalkPromptText.text = Localizer.Instance["Hint_WaehrendRueckmeldungSprechen"];
										}
									}
								}
							}
							else
							{
								// Messages for the other participants; the feedback giver gets its
								// own texts while an offer is pending or running.
								if (localPlayerTalking)
								{
									TalkPromptText.text = Localizer.Instance["Hint_NurZuhoeren"];
								}
								else if (localFeedbackWaiting)
								{
									TalkPromptText.text = Localizer.Instance["Hint_RueckmeldungGeben"];
								} 
								else if(localFeedbackPlayerIsAllowingToFeedback || isReceivingFeedback)
								{
									if(isFeedbackPlayer)
									{
										if(localFeedbackPlayerIsAllowingToFeedback)
										{
											TalkPromptText.text = Localizer.Instance["Hint_WarteAufFreigabeRueckmeldung"];
										}
										else
										{
											TalkPromptText.text = Localizer.Instance["Hint_DuKannstRueckmeldungGebenBeideSprechen"];
										}
									}
									else
									{
										TalkPromptText.text = Localizer.Instance["Hint_BeitragRueckmeldung"];
									}								
								}
							}


							// Update Buttons
							MuteButton.interactable    = (localPlayerActive && (localPlayerTalking || isReceivingFeedback)) || (isFeedbackPlayer && isReceivingFeedback);
							// Mute is usable by the current player while talking or receiving
							// feedback, and by the feedback giver during ReceivingFeedback, so
							// both sides of a feedback exchange can speak.
							UnmuteButton.interactable  = (localPlayerActive && (localPlayerTalking || isReceivingFeedback)) || (isFeedbackPlayer && isReceivingFeedback);

							// During PreTalk every participant sees Accept, while Pass is limited
							// to the current player.
							AcceptMikeButton.gameObject.SetActive(localPlayerIsChoosing);
							PassMikeButton.gameObject.SetActive(localPlayerActive && (localPlayerTalking || localPlayerIsChoosing));
						
							// Accept and Decline are shown together, only to the current player
							// while an offer awaits a decision.
							AcceptFeedbackButton.gameObject.SetActive(localPlayerActive && localFeedbackPlayerIsAllowingToFeedback);
							DeclineFeedbackButton.gameObject.SetActive(localPlayerActive && localFeedbackPlayerIsAllowingToFeedback);
							// Only non-current players can offer feedback, and only while the
							// current player is waiting for offers.
							WantToGiveFeedbackButton.gameObject.SetActive(!localPlayerActive && localFeedbackWaiting);
							// This button's handler passes the mike, ending the feedback stage for
							// the current player.
							NoMoreFeedbackButton.gameObject.SetActive( localPlayerActive && (localFeedbackWaiting || localFeedbackPlayerIsAllowingToFeedback) );
							// Either side of a running feedback exchange can end it.
							EndFeedbackButton.gameObject.SetActive( (localPlayerActive || isFeedbackPlayer) && isReceivingFeedback );

							_emotionArea.SetActive(false);
						}
						else
						{
							// Free-flow exchange uses the same layout as free talk.
							TalkPromptText.text = Localizer.Instance["Hint_FreiSprechen"];
							TalkPromptArea.SetActive(true);

							// Update Buttons
							MuteButton.interactable    = true;
							UnmuteButton.interactable  = true;

							AcceptMikeButton.gameObject.SetActive(false);
							PassMikeButton.gameObject.SetActive(false);
						
							AcceptFeedbackButton.gameObject.SetActive(false);
							DeclineFeedbackButton.gameObject.SetActive(false);
							WantToGiveFeedbackButton.gameObject.SetActive(false);
							NoMoreFeedbackButton.gameObject.SetActive(false);
							EndFeedbackButton.gameObject.SetActive(false);
							_emotionArea.SetActive(true);
						}
					}
					break;
			}			
		}

		private void OpenOptions()
		{
			// Opening the options is done only by switching the shared state machine.
			MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Options);
		}

		private void EmoteButtonPressed_More()
		{
			// ShowMoreEmotes writes the flag again with the same value.
			_moreEmotesExpanded = !_moreEmotesExpanded;
			ShowMoreEmotes(_moreEmotesExpanded);
		}
		private void ToggleClock()
		{
			// Shows or hides only the time text; the button and background stay visible.
			_globalClockText.gameObject.SetActive(!_globalClockText.gameObject.activeSelf);
			if (_globalClockHint.activeSelf)
			{
				// The first tap also dismisses the hint shown on entering Warning.
				_globalClockHint.SetActive(false);
			}
		}

		/// <summary>
		/// Returns early on an unchanged state, so the warning sound and tween start once per
		/// transition rather than every frame.
		/// </summary>
		public void SetClockState(ClockState newState)
		{
			if (newState == _currentClockState)
			{
				return;
			}           
			// Stops any running color tween first, so the looping red pulse cannot overwrite the
			// grey set for Normal.
			_globalClockBG.DOKill();
			switch (newState)
			{
				case ClockState.Normal:
				{
					_globalClockBG.color = _theme.MediumGrey;
					_globalClockHint.SetActive(false);
				}break;
				case ClockState.Warning:
				{
					CALMENO.SimpleAudioManager.PlayAudioclipOneshot(Clip_PhaseChange);
					// A loop count of -1 repeats without end, and Yoyo pulses back and forth
					// toward red over two seconds each way.
					_globalClockBG.DOColor(_theme.Red, 2.0f).SetLoops(-1, LoopType.Yoyo);
					// Entering Warning also hides the unmute hint, so the two hints are not shown
					// together.
					UnmuteHint.SetActive(false);
					_globalClockHint.SetActive(true);
				}
				break;
			}
			_currentClockState  = newState;
		}

		/// <summary>
		/// Toggles all eleven emote buttons; the More button itself stays visible.
		/// </summary>
		private void ShowMoreEmotes(bool show)
		{
			_moreEmotesExpanded = show;
			_emoteButton_Nod.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_ThumbUp.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_Wave.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_Applaud.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_No.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_Signal.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_emoticon0.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_emoticon1.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_emoticon2.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_emoticon3.gameObject.SetActive(_moreEmotesExpanded);
			_emoteButton_emoticon4.gameObject.SetActive(_moreEmotesExpanded);
			// An x scale of -1 mirrors the More icon while the emotes are collapsed.
			_emoteImage_More.rectTransform.localScale = _moreEmotesExpanded ? Vector3.one : new Vector3(-1f, 1f, 1f);
			// The controls move to y 160 when expanded and y -20 when collapsed, keeping the
			// captured x.
			BottomControls.anchoredPosition = _moreEmotesExpanded ? new Vector3(_bottomControlsDefaultPosition.x, 160,0) : new Vector3(_bottomControlsDefaultPosition.x, -20, 0);
		}

		private void EmoteButtonPressed(ChatMemberEmotions emotion)
		{
			// The emotion is only sent; any display of it is handled outside this panel.
			VoiceChatManager.SendEmotionMessage(emotion);
		}

		private void WantToGiveFeedbackButtonClicked()
		{
			// Sends the Signal emote before the request, so others see the raised signal alongside
			// the offer.
			VoiceChatManager.SendEmotionMessage(ChatMemberEmotions.Signal);
			VoiceChatManager.WantToGiveFeedback();
		}

		private void EndFeedbackButtonClicked()
		{
			VoiceChatManager.EndFeedback();
		}

		private void NoMoreFeedbackButtonClicked()
		{
			// Same call as the Pass button: declining further feedback is done by passing the
			// turn.
			VoiceChatManager.PassMike();
		}

		private void DeclineFeedbackButtonClicked()
		{
			// Declines the pending offer; AcceptFeedbackButtonClicked sends the same call with
			// true.
			VoiceChatManager.AcceptDeclineFeedback(false);
		}

		private void AcceptFeedbackButtonClicked()
		{
			VoiceChatManager.AcceptDeclineFeedback(true);
		}

		private void Hide()
		{
			// Deactivates the whole panel, which also stops Update until Show runs.
			gameObject.SetActive(false);
		}

		private void Show()
		{
			gameObject.SetActive(true);
		}

		private void UnmuteButtonClicked()
		{
			VivoxVoiceManager.Instance.Muted = false;
			// Unmuting also dismisses the start hint that asks the player to unmute.
			if(UnmuteHint.activeSelf)
			{
				UnmuteHint.SetActive(false);
			}
		}

		private void MuteButtonClicked()
		{
			// Sets the flag only; Update swaps the visible button on the next frame.
			VivoxVoiceManager.Instance.Muted = true;
		}

		private void PassMikeButtonClicked()
		{
			// Used by the current player to end their turn.
			VoiceChatManager.PassMike();
		}

		private void AcceptMikeClicked()
		{
			// Shown to the current player before talking in turn-based rounds, and to everyone
			// during PreTalk in the exchange.
			VoiceChatManager.AcceptMike();
		}

		/// <summary>
		/// Normal shows grey time in HHMM format; Warning pulses red, plays a sound, shows the
		/// clock hint and uses MMSS.
		/// </summary>
		public enum ClockState
		{
			Normal,
			Warning
		}
	}
}
