/*
 * A debug overlay that shows the voice chat room's current phase and a countdown or status line in
 * two UI Text labels. Start hides the object and registers Show and Hide as actions for the
 * InsideRoom state, with this component as owner; OnDestroy removes every action with that owner.
 * Each frame, Update reads the shared static VoiceChatRoomData, works out the remaining seconds
 * from server time, and formats them with SecondsToString.
 */
using CALMENO;
using UnityEngine;
using UnityEngine.UI;

namespace VoiceChatRoom
{
	public class VoiceChatRoomStateVisualizerDebug : MonoBehaviour
	{
		public Text CurrentPhaseLabel;
		public Text RoomInfoLabel;

		void Start()
		{
			Hide();
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.InsideRoom }, null, null, Show, Hide, this);
		}

		void OnDestroy()
		{
			MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
		}

		void Hide()
		{
			gameObject.SetActive(false);
		}

		void Show()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Uses the largest unit that fits, and each bound is inclusive, so 60 gives "60 Seconds"
		/// and 3600 gives "60 Minutes 0 Seconds". Above an hour the seconds are dropped: 3725 gives
		/// 3725/3600 = 1 hour and 125/60 = 2 minutes, so "1 Hours 2 Minutes".
		/// </summary>
		string SecondsToString(int seconds)
		{
			if (seconds <= 60)
				return string.Format("{0} Seconds", seconds);

			if (seconds <= 3600)
				return string.Format("{0} Minutes {1} Seconds", seconds / 60, seconds % 60);

			if (seconds <= 86400)
				return string.Format("{0} Hours {1} Minutes", seconds / 3600, (seconds % 3600) / 60);
			
			return string.Format("{0} Days {1} Hours {2} Minutes", seconds / 86400, (seconds % 86400) / 3600, (seconds % 3600) / 60);
		}

		void Update()
		{
			// With no members, the labels are not touched and keep their last text.
			if (VoiceChatRoomData.MemberList.Count == 0)
				return;

			CurrentPhaseLabel.text = VoiceChatRoomData.CurrentRoomState.Phase.ToString();

			switch (VoiceChatRoomData.CurrentRoomState.Phase)
			{
				case RoomPhase.PreMeeting:
					{
						// Once StartTime is reached, a fixed message stays until the server
						// changes the phase.
						if (VoiceChatRoomData.GetCurrentServerTime() < VoiceChatRoomData.CurrentRoomState.StartTime)
						{
							int secondsToStart = (int)(VoiceChatRoomData.CurrentRoomState.StartTime - VoiceChatRoomData.GetCurrentServerTime());
							RoomInfoLabel.text = "Meeting will start in " + SecondsToString(secondsToStart);
						}
						else
							RoomInfoLabel.text = "Meeting will start any moment...";
					}
					break;
				case RoomPhase.LightningRound:
				case RoomPhase.ExchangeRound:
				case RoomPhase.FinishingRound:
					{
						// The return value is ignored; playerStateData is read only for
						// DisplayName.
						VoiceChatRoomData.TryGetMember(VoiceChatRoomData.CurrentRoomState.CurrentPlayer, out var playerStateData);

						int maxCurrentPhaseCountdown = 0;
						if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.LightningRound)
							maxCurrentPhaseCountdown = (int)VoiceChatConstants.LightningTalkTime;
						if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound)
							maxCurrentPhaseCountdown = (int)(VoiceChatRoomData.Settings.ExchangeSpeakTime * 60.0f);
						if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.FinishingRound)
							maxCurrentPhaseCountdown = (int)VoiceChatConstants.FinishingTalkTime;
							
						int currentTimePassed = (int)(VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.CurrentStartTime);
						int remainingTime = maxCurrentPhaseCountdown - currentTimePassed;
						
						// During PreTalk, the countdown uses MikeAcceptTime counted from the same
						// CurrentStartTime. With a MikeAcceptTime of 10 and 4 seconds passed, it
						// shows 6.
						if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk)
							remainingTime = (int)VoiceChatConstants.MikeAcceptTime - currentTimePassed;

						// A zero or negative remainder shows the passing message. A positive one
						// in any player state other than PreTalk or Talking leaves the label
						// unchanged.
						if (remainingTime > 0)
						{
							if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk)
							{
								if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound)
									RoomInfoLabel.text = "Anybody can take the microphone now... " + SecondsToString(remainingTime);
								else
									RoomInfoLabel.text = "Waiting for " + playerStateData.DisplayName + " to speak " + SecondsToString(remainingTime);
							}
							else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking)
								RoomInfoLabel.text = playerStateData.DisplayName + " is speaking now " + SecondsToString(remainingTime);
						}
						else
							RoomInfoLabel.text = "Passing microphone...";
					}
					break;
				// Phases without a case here leave RoomInfoLabel as it was.
				case RoomPhase.MeetingFinished:
					RoomInfoLabel.text = "Meeting is finished.";
					break;
			}
		}
	}
}
