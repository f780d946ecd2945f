/*
 * Drives the room's information bar each frame from the shared room data. It chooses a localized
 * hint text and an optional countdown clock based on the room phase, the current speaker's state
 * and the settings. It plays a sound whenever the phase changes. It also manages the "enough said"
 * area used in free-flow exchange rounds, whose toggle reports readiness to the voice chat
 * manager. Whether the whole bar is visible is handled by callbacks registered with the state
 * machine.
 */
using CALMENO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Localization;

namespace VoiceChatRoom
{
	public class VoiceChatRoomInfoVisualizer : MonoBehaviour
	{
		[Header("InfoArea UI"),SerializeField] private GameObject _infoAreaUI;
		[SerializeField] private TextMeshProUGUI _infoText;
		[SerializeField] private TextMeshProUGUI _clockText;
		[SerializeField] private GameObject _clock;
		
		[SerializeField] private SimpleAudioClip Clip_PhaseChange;
		
		[Header("EnoughSaid UI"),SerializeField] private GameObject EnoughSaidArea;
		[SerializeField] private Toggle EnoughSaidToggle;
		[SerializeField] private Button EnoughSaidButton;
		[SerializeField] private Button EnoughSaidHint;
		
		
		/// <summary>
		/// The last phase seen by Update. It starts as NotInitialized, so the phase change sound
		/// also plays the first time a different phase is read.
		/// </summary>
		private RoomPhase _currentPhase = RoomPhase.NotInitialized;
		
		private const float TIMER_ENOUGHSAID_HINT = 10f;
		/// <summary>
		/// Seconds left before the "enough said" hint hides itself. It is reset to 10 whenever the
		/// hint is shown again.
		/// </summary>
		private float enoughSaidHintTimer = TIMER_ENOUGHSAID_HINT;

		void Start()
		{
			// Starts hidden until the state machine calls Show.
			Hide();
			
			// Registers Show/Hide for InsideRoom, and the swapped pair Hide/Show for the three Pre
			// states in a different argument slot. Passing this as owner lets OnDestroy remove
			// both registrations at once.
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new [] { VoiceChatStates.InsideRoom }, null, null, Show, Hide, this);
			
			MultiStateMachine<VoiceChatStates>.AddStatesAction(null, null,
				new [] { VoiceChatStates.PreLightning, VoiceChatStates.PreExchange, VoiceChatStates.PreFinishing },
				Hide, Show, this);

			EnoughSaidToggle.onValueChanged.AddListener(EnoughSaidToggled);
			EnoughSaidButton.onClick.AddListener(EnoughSaidButtonClicked);
			EnoughSaidHint.onClick.AddListener(EnoughSaidHintClicked);
		}

		void OnDestroy()
		{
			MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
		}

		private void Hide()
		{
			_infoAreaUI.SetActive(false);

		}
		
		private void Show()
		{
			_infoAreaUI.SetActive(true);
		}


		private void EnoughSaidToggled(bool arg0)
		{
			// The toggle's on/off value is passed straight through as the local player's ready
			// flag.
			VoiceChatManager.SetPlayerReady(arg0);
		}
		
		private void EnoughSaidHintClicked()
		{
			EnoughSaidHint.gameObject.SetActive(false);
		}
		private void EnoughSaidButtonClicked()
		{
			// Re-showing the hint restarts its 10-second countdown, which Update runs down during
			// free-flow exchange rounds.
			enoughSaidHintTimer = TIMER_ENOUGHSAID_HINT;
			
			EnoughSaidHint.gameObject.SetActive(true);
		}
		void Update()
		{
			// Nothing is drawn until at least one member is known.
			if (VoiceChatRoomData.MemberList.Count == 0) return;
			
			if (_currentPhase != VoiceChatRoomData.CurrentRoomState.Phase)
			{
				SimpleAudioManager.PlayAudioclipOneshot(Clip_PhaseChange);
				_currentPhase = VoiceChatRoomData.CurrentRoomState.Phase;
			}
			
			switch (VoiceChatRoomData.CurrentRoomState.Phase)
			{
				case RoomPhase.PreMeeting:
					EnoughSaidArea.SetActive(false);
					
					// Both values are unsigned, so the comparison comes first to keep the
					// subtraction from wrapping. With a start time of 1090 and a current time of
					// 1000, the clock is given 90 seconds.
					if (VoiceChatRoomData.GetCurrentServerTime() < VoiceChatRoomData.CurrentRoomState.StartTime)
					{
						var secondsLeft = (int) (VoiceChatRoomData.CurrentRoomState.StartTime - VoiceChatRoomData.GetCurrentServerTime());

						_infoText.text = $"{Localizer.Instance["Hint_MeetingStartsSoon"]}";
						_clockText.text = secondsLeft.SecondsToClockStringMMSS();

						if (!_clock.activeSelf) _clock.SetActive(true);
					}
					else
					{
						_infoText.text = $"{Localizer.Instance["Hint_MeetingIsAboutToStart"]}";

						if (_clock.activeSelf) _clock.SetActive(false);
					}
					break;
					
				case RoomPhase.PreLightningRound:
				case RoomPhase.PreExchangeRound:
				case RoomPhase.PreFinishingRound:
					
					EnoughSaidArea.SetActive(false);

					if (_clock.activeSelf) _clock.SetActive(false);
					break;

				case RoomPhase.LightningRound:
				case RoomPhase.ExchangeRound:
				case RoomPhase.FinishingRound:
					
					// Seconds since the current turn or round began; each timer below is measured
					// against this value.
					int currentTimeInSeconds = (int) (VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.CurrentStartTime);

					//Display FreeSpeak delete Clock
					if(VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound && VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow)
					{
						// clock
						if (_clock.activeSelf) _clock.SetActive(false);

						// info text
						_infoText.text = $"{Localizer.Instance["Hint_FreiSprechen"]}";
						// frei sprechen

						// Enough Said
						if(!EnoughSaidArea.activeSelf)
						{
							// Runs only on the frame the area appears, so the hint shows for 10
							// seconds each time a free-flow round starts.
							enoughSaidHintTimer = TIMER_ENOUGHSAID_HINT;
							
							EnoughSaidHint.gameObject.SetActive(true);
							EnoughSaidArea.SetActive(true);
						}
						
						// The timer counts down by frame time only while the area is visible. It
						// stops once it drops below zero, and the hint is then hidden a single
						// time.
						if (enoughSaidHintTimer >= 0f && EnoughSaidArea.activeSelf)
						{
							enoughSaidHintTimer-= Time.deltaTime;
						}

						if (enoughSaidHintTimer < 0 && EnoughSaidHint.gameObject.activeSelf)
						{
							EnoughSaidHint.gameObject.SetActive(false);
						}
					}
					else
					{
						// The result is not checked. If the speaker is not a member, the default
						// PlayerData from TryGetMember supplies the name shown below.
						VoiceChatRoomData.TryGetMember(VoiceChatRoomData.CurrentRoomState.CurrentPlayer, out PlayerData currentSpeakingPlayerData);

						// Chooses the turn length in seconds: fixed constants for accept, feedback
						// waiting and feedback receiving, and otherwise the talk time of the
						// current phase. FeedbackAllowDisallow also falls into that last branch.
						int currentTimerForThisUser = 0;

						if(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk)
						{
							currentTimerForThisUser = (int)VoiceChatConstants.MikeAcceptTime;
						}
						else if(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackWaiting)
						{
							currentTimerForThisUser = (int)VoiceChatConstants.FeebackWaitingTime;
						}
						else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback)
						{
							currentTimerForThisUser = (int)VoiceChatConstants.FeedbackReceivingTime;
						}
						else
						{
							if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.LightningRound) currentTimerForThisUser = (int)VoiceChatConstants.LightningTalkTime;
							else if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound) currentTimerForThisUser = (int) (VoiceChatRoomData.Settings.ExchangeSpeakTime * 60f);
							else if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.FinishingRound) currentTimerForThisUser = (int)VoiceChatConstants.FinishingTalkTime;

						}

						// For example, 150 seconds allowed minus 40 elapsed leaves 110. At zero or
						// below, the bar shows the passing-mic hint instead of a clock.
						int timeLeftForThisUser = currentTimerForThisUser - currentTimeInSeconds;

						if (timeLeftForThisUser > 0)
						{
							if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk)
							{
								if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound)
								{
									_infoText.text = $"{Localizer.Instance["Hint_FreiSprechen"]}";
								}
								else
								{
									_infoText.text = $"{Localizer.Instance["Hint_WaitingForXYToSpeak1"]} {currentSpeakingPlayerData.DisplayName} {Localizer.Instance["Hint_WaitingForXYToSpeak2"]}";
								}
								
								_clockText.text = timeLeftForThisUser.SecondsToClockStringMMSS();
								if (!_clock.activeSelf) _clock.SetActive(true);
							}
							else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking)
							{
								_infoText.text = $"{currentSpeakingPlayerData.DisplayName} {Localizer.Instance["Hint_IsTalking"]}";
								
								_clockText.text = timeLeftForThisUser.SecondsToClockStringMMSS();
								if (!_clock.activeSelf) _clock.SetActive(true);
							}
							else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackWaiting)
							{
								_infoText.text = $"{Localizer.Instance["Hint_WarteAufRueckmeldungen"]}";
								
								_clockText.text = timeLeftForThisUser.SecondsToClockStringMMSS();
								if (!_clock.activeSelf) _clock.SetActive(true);
							}
							else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackAllowDisallow ||
							         VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback)
							{
								_clockText.text = timeLeftForThisUser.SecondsToClockStringMMSS();
								if (!_clock.activeSelf) _clock.SetActive(true);

								
								// The text updates only when the feedback giver is a known member.
								// Otherwise the clock still runs and the previous text stays.
								if (VoiceChatRoomData.TryGetMember(VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer, out PlayerData currentFeedbackPlayerData))
								{
									if(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackAllowDisallow)
									{
										_infoText.text = $"{currentFeedbackPlayerData.DisplayName} {Localizer.Instance["Hint_XYWantsToGiveFeedback"]}";
									}
									else
									{
										_infoText.text = $"{currentFeedbackPlayerData.DisplayName} {Localizer.Instance["Hint_XYIsGivingFeedback"]}";
									}
								}
							}
						}
						else
						{
							_infoText.text = $"{Localizer.Instance["Hint_PassingMic"]}";

							// hide Clock
							if (_clock.activeSelf) _clock.SetActive(false);
						}

						// Enough said
						if (EnoughSaidArea.activeSelf)
						{
							EnoughSaidArea.SetActive(false);
						}
					}
					
					break;

				case RoomPhase.MeetingFinished:
					
					EnoughSaidArea.SetActive(false);
					
					_infoText.text = $"{Localizer.Instance["Hint_MeetingIsOver"]}";

					// After the meeting, the clock counts down the post-meeting time from the
					// moment the finished phase began.
					var mtimeInSeconds = (int) (VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.CurrentStartTime);
					var mtimeLeft = VoiceChatConstants.PostMeetingTime - mtimeInSeconds;
					
					_clockText.text = mtimeLeft.SecondsToClockStringMMSS();
					
					if (!_clock.activeSelf) _clock.SetActive(true);
					break;
			}
		}
	}

}
