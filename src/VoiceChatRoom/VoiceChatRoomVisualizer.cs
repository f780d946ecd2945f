/*
 * Drives the visible side of a voice chat meeting: it registers a callback for each meeting phase
 * on MultiStateMachine<VoiceChatStates>, shows the matching popups, and switches the MeetingRoom
 * between its start (lobby) position and its chair circle. It also keeps one VoiceChatRoomMember
 * avatar per player in step with the player list, looks and gestures that VoiceChatManager
 * reports. The MeetingRoom is picked up when a scene loads. A chair circle transition asked for
 * before that is held back and replayed then. Player events are only subscribed after
 * IntroductionComplete, which first clears all avatars and refills the pool of 15 seat indices
 * that index both StandPositions and ChairCircle_Positions.
 */
namespace VoiceChatRoom
{
	using static Character;
	using CALMENO;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Audio;
	using UnityEngine.SceneManagement;
	using Utilities;
	using Utilities.Localization;

	public class VoiceChatRoomVisualizer : MonoBehaviour
	{
		[Header("GUI References")]
		[SerializeField]
		private VoiceChatControls _voiceChatControls;
		[SerializeField]
		private Popup _popup;

		[Header("Prefabs")]
		[SerializeField]
		private VoiceChatRoomMember _voiceChatRoomMemberPrefab;

		/// <summary>
		/// One avatar per connected player, matched everywhere by PlayfabID; only the first match
		/// is ever acted on.
		/// </summary>
		private List<VoiceChatRoomMember> _roomMembers = new List<VoiceChatRoomMember>();
		/// <summary>
		/// Pool of unused seat indices 0 to 14, stored in descending order so the element taken
		/// from the end is the lowest free index: after Awake it is [14..0], so the first joiner
		/// gets 0 and the next gets 1. A freed index is appended and so is handed out next.
		/// </summary>
		private List<int> _freePositions = new List<int>();

		private MeetingRoom _meetingRoom;

		/// <summary>
		/// Last look string per PlayfabID. It outlives the avatars, so a member created later, or
		/// recreated after IntroductionComplete, gets the same look instead of a random one.
		/// </summary>
		private Dictionary<string, string> PlayerLooksCache = new Dictionary<string, string>();

		[Header("Audio Mixer")]
		[SerializeField] private AudioMixer _mixerMusic;
		[SerializeField] private AudioMixer _mixerSound;

		#region Unity lifecycle
		private void Awake()
		{
			// Fifteen seats, so every index handed out lies in 0..14 and must be valid for both
			// position arrays on MeetingRoom.
			for (int i = 14; i >= 0; i--)
			{
				_freePositions.Add(i);
			}
		}

		private enum Positions
		{
			Lobby,
			ChairCircle,
		}

		/// <summary>
		/// Defaults to Lobby, so a first TransitionToLobby does nothing while a first
		/// TransitionToChairCircle does move the room.
		/// </summary>
		Positions _currentPosition;
		bool _questionSent = false;

		void Start()
		{
			// Restores the saved music and sound volumes, which default to 1 (full), converted to
			// decibels for the mixers' exposed "Master" parameter.
			_mixerMusic.SetFloat("Master", CarrotHelper.FloatToDb(PlayerPrefs.GetFloat("MusicVolume", 1f)));
			_mixerSound.SetFloat("Master", CarrotHelper.FloatToDb(PlayerPrefs.GetFloat("SoundVolume", 1f)));

			// Every registration passes this component as owner so OnDestroy can drop them all
			// with one call; only Introduction gets the extra callback, which hides the popup.
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.Introduction }, null, null, Introduction, () => { _popup.Hide(); }, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.IntroductionComplete }, null, null, IntroductionComplete, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.PreMeeting }, null, null, PreMeeting, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.PreLightning }, null, null, PreLightning, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.Lightning }, null, null, Lightning, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.PreExchange }, null, null, PreExchange, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.Exchange }, null, null, Exchange, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.PreFinishing }, null, null, PreFinishing, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.Finishing }, null, null, Finishing, null, this);
			MultiStateMachine<VoiceChatStates>.AddStatesAction(new VoiceChatStates[] { VoiceChatStates.MeetingOver }, null, null, MeetingOver, null, this);

			// The MeetingRoom lives in a scene that is loaded separately, so it is located when
			// that scene arrives rather than here.
			SceneManager.sceneLoaded += OnSceneLoaded;

			VoiceChatManager.OnRoomSettingsUpdated += OnRoomSettingsUpdated;
			VoiceChatManager.OnGlobalTimerOver += OnGlobalTimerOver;

			// A disconnect error state left set from earlier is shown on entry; accepting clears
			// both that state and Popup.
			if (MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.DisconnectedUnknownError))
			{
				_popup.Init()
						.WithMessage(
							Localizer.Instance["UILabel_ConnectionProblem"],
							Localizer.Instance["Popup_DisconnectedUnknownError"])
						.WithAcceptButton(
							Localizer.Instance["UILabel_Verstanden"],
							() => { MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.DisconnectedUnknownError);
									MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup); })
						.Show(true);
			}
		}

		private bool ShouldBeInChairCircle
		{
			get
			{
				return (MultiStateMachine<VoiceChatStates>.IsAnyStateSet(new VoiceChatStates[] {
					VoiceChatStates.Exchange,
					VoiceChatStates.Finishing,
					VoiceChatStates.Lightning,
					VoiceChatStates.PreExchange,
					VoiceChatStates.PreFinishing,
					VoiceChatStates.PreLightning
				}));
			}
		}

		/// <summary>
		/// Removing handlers that were never added is harmless in C#, so the player events are
		/// unsubscribed here even if IntroductionComplete never ran.
		/// </summary>
		private void OnDestroy()
		{
			MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);

			VoiceChatManager.OnPlayerListUpdated -= OnPlayerListUpdated;

			VoiceChatManager.OnPlayerMoveToMessageReceived -= OnPlayerMoveToMessageReceived;
			VoiceChatManager.OnPlayerMoveDirMessageReceived -= OnPlayerMoveDirMessageReceived;
			VoiceChatManager.OnPlayerEmotionMessageReceived -= OnPlayerEmotionMessageReceived;
			VoiceChatManager.OnPlayerLookChanged -= OnPlayerLookChanged;
			
			SceneManager.sceneLoaded -= OnSceneLoaded;

			VoiceChatManager.OnRoomSettingsUpdated -= OnRoomSettingsUpdated;
			VoiceChatManager.OnGlobalTimerOver -= OnGlobalTimerOver;
		}
		#endregion

		#region Scene Init
		/// <summary>
		/// Takes the first root object carrying a MeetingRoom, snaps it to its start position with
		/// a zero argument, then replays a chair circle transition that was requested while no room
		/// existed. If no root object has one, _meetingRoom keeps its earlier value.
		/// </summary>
		private void OnSceneLoaded(Scene scene, LoadSceneMode arg1)
		{
			Debug.Log("Initializing Room");

			var rootObjects = scene.GetRootGameObjects();

			MeetingRoom meetingRoom = null;
			for (int i = 0; i < rootObjects.Length; i++)
			{
				meetingRoom = rootObjects[i].GetComponent<MeetingRoom>();
				if (meetingRoom != null)
				{
					_meetingRoom = meetingRoom;

					_meetingRoom.GotoStartPosition(0f);

					if (_transitionToChairCircleTriggered)
					{
						TransitionToChairCircle();
					}

					return;
				}
			}

			Debug.LogError("Loaded scene has no MeetingRoom component");
		}

		/// <summary>
		/// Set on every TransitionToChairCircle call and cleared only once the move really happens,
		/// so a call that returns early because _meetingRoom is null is retried by OnSceneLoaded.
		/// </summary>
		bool _transitionToChairCircleTriggered = false;

		/// <summary>
		/// Needs _meetingRoom from a loaded scene; painting and whiteboard are refreshed from the
		/// shared VoiceChatRoomData.Settings.
		/// </summary>
		private void OnRoomSettingsUpdated(RoomSettings settings)
		{
			_meetingRoom.UpdatePainting(VoiceChatRoomData.Settings.ImageURL);
			_meetingRoom.UpdateWhiteboard();
		}
		#endregion

		#region Room State Callbacks
		/// <summary>
		/// Player events are detached while the rules popup is up, so no avatars are created or
		/// moved until IntroductionComplete attaches them again.
		/// </summary>
		void Introduction()
		{
			VoiceChatManager.OnPlayerListUpdated -= OnPlayerListUpdated;
			VoiceChatManager.OnPlayerMoveToMessageReceived -= OnPlayerMoveToMessageReceived;
			VoiceChatManager.OnPlayerMoveDirMessageReceived -= OnPlayerMoveDirMessageReceived;
			VoiceChatManager.OnPlayerEmotionMessageReceived -= OnPlayerEmotionMessageReceived;
			VoiceChatManager.OnPlayerLookChanged -= OnPlayerLookChanged;

			string rules = Localizer.Instance["UILabel_KeineRegeln"];
			if (!String.IsNullOrEmpty(VoiceChatRoomData.Settings.Rules))
			{
				// Rules are trimmed and split on newlines, each line prefixed with a sprite tag:
				// "Be kind\nListen" becomes two ticked lines at 125% line height. Null or empty
				// rules leave the localized no-rules label.
				string[] eachRule = VoiceChatRoomData.Settings.Rules.Trim().Split('\n');
				rules = @"<line-height=125%>";
				for (int i = 0; i < eachRule.Length; i++)
				{
					rules += "<sprite=\"icons\" name=\"okay\"> " + eachRule[i] + "\n";
				}
			}

			// Accepting swaps Introduction for IntroductionComplete and clears Popup; declining
			// sets ResetToMainmenu.
			_popup.Init()
					.WithMessage(
						Localizer.Instance["UILabel_Gruppenregeln"],
						rules)
					.WithAcceptButton(
						Localizer.Instance["UILabel_Verstanden"],
						() => { MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Introduction);
								MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup);
								MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.IntroductionComplete);
						})
					.WithDeclineButton(
						Localizer.Instance["UILabel_RaumVerlassen"],
						() => { MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.ResetToMainmenu); })
					.Show(true);
		}

		/// <summary>
		/// Starts the avatar list from nothing. Leaving _roomMembers empty makes the next
		/// OnPlayerListUpdated treat the local player as a returnee, so players already present
		/// appear in place without a walk-in or greeting.
		/// </summary>
		void IntroductionComplete()
		{
			foreach (var member in _roomMembers)
			{
				if (member != null)
				{
					Destroy(member.gameObject);
				}
			}
			_roomMembers.Clear();

			_freePositions.Clear();
			// Same descending refill as Awake, so seat assignment restarts at index 0.
			for (int i = 14; i >= 0; i--)
			{
				_freePositions.Add(i);
			}

			VoiceChatManager.OnPlayerListUpdated += OnPlayerListUpdated;

			VoiceChatManager.OnPlayerMoveToMessageReceived += OnPlayerMoveToMessageReceived;
			VoiceChatManager.OnPlayerMoveDirMessageReceived += OnPlayerMoveDirMessageReceived;
			VoiceChatManager.OnPlayerEmotionMessageReceived += OnPlayerEmotionMessageReceived;
			VoiceChatManager.OnPlayerLookChanged += OnPlayerLookChanged;
		}

		/// <summary>
		/// Standing phase: room and avatars return to the lobby spots and any popup state is
		/// cleared.
		/// </summary>
		void PreMeeting()
		{
			Debug.Log("VIS PreMeeting");
			_meetingRoom.UpdateWhiteboard();
			TransitionToLobby();
			MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup);
		}

		/// <summary>
		/// Chair circle phase whose welcome popup closes after a 10 timer with no follow-up
		/// callback.
		/// </summary>
		void PreLightning()
		{
			Debug.Log("VIS Prelighting");
			MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.InfoPage);
			_meetingRoom.UpdateWhiteboard();
			TransitionToChairCircle();
			_popup.Init()
					.WithMessage(
						Localizer.Instance["PopupWelcome_Headline"],
						Localizer.Instance["PopupWelcome"])
					.WithTimer(10f, null)
					.Show(true);

		}

		void Lightning()
		{
			Debug.Log("VIS Lightning");
			_meetingRoom.UpdateWhiteboard();
			TransitionToChairCircle();
			MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup);
		}

		void PreExchange()
		{
			MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.InfoPage);
			_meetingRoom.UpdateWhiteboard();
			// The popup text depends on whether the exchange round is free flow.
			var popupMessage = (VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow) ? Localizer.Instance["PopupExchangeround_Freeflow"] : Localizer.Instance["PopupExchangeround_Standard"];
			TransitionToChairCircle();
			_popup.Init()
					.WithMessage(
						Localizer.Instance["PopupExchangeround_Headline"],
						popupMessage)
					.WithTimer(10f, null)
					.Show(true);
		}

		void Exchange()
		{
			Debug.Log("VIS Exchange");
			_meetingRoom.UpdateWhiteboard();
			TransitionToChairCircle();
			MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup);
		}

		void PreFinishing()
		{
			Debug.Log("VIS PreFinishing");
			_meetingRoom.UpdateWhiteboard();
			TransitionToChairCircle();
			_popup.Init()
					.WithMessage(
						Localizer.Instance["PopupFinishinground_Headline"],
						Localizer.Instance["PopupFinishinground"])
					.WithTimer(10f, null)
					.Show(true);

		}

		void Finishing()
		{
			Debug.Log("VIS Finishing");
			_meetingRoom.UpdateWhiteboard();
			TransitionToChairCircle();
			MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup);
		}

		/// <summary>
		/// Back to the lobby with a popup that either its timer or the OK button closes.
		/// </summary>
		void MeetingOver()
		{
			Debug.Log("VIS MeetingOver");
			_meetingRoom.UpdateWhiteboard();
			TransitionToLobby();
			_popup.Init()
					.WithMessage(
						Localizer.Instance["PopupPostMeeting_Headline"],
						Localizer.Instance["PopupPostMeeting"])
					.WithTimer(10f, null)
					.WithAcceptButton(
						Localizer.Instance["UILabel_Okay"],
						() => { MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Popup); })
					.Show(true);
		}

		/// <summary>
		/// Both the timer ending and the OK button send the app to the main menu, so the user
		/// cannot stay in the room.
		/// </summary>
		void OnGlobalTimerOver()
		{
			Debug.Log("VIS GlobalTimeOver");
			_popup.Init()
					.WithMessage(
						Localizer.Instance["PopupGlobalTimeOver_Headline"],
						Localizer.Instance["PopupGlobalTimeOver"])
					.WithTimer(10f, () => MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.ResetToMainmenu))
					.WithAcceptButton(
						Localizer.Instance["UILabel_Okay"],
						() => MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.ResetToMainmenu))
					.Show(true);
		}
		#endregion

		#region Player Events Callbacks

		/// <summary>
		/// The cache is written before the avatar lookup, so a look for a player without an avatar
		/// yet is still applied when that avatar is spawned.
		/// </summary>
		void OnPlayerLookChanged(string playfabID, string lookString)
		{
			Debug.Log("OnPlayerLookChanged " + playfabID);
			Debug.Log("OnPlayerLookChanged " + lookString);

			PlayerLooksCache[playfabID] = lookString;

			if (playfabID == VoiceChatRoomData.LocalPlayerPlayfabID)
			{
				_voiceChatControls.SetPortraitLook(lookString);
			}

			for (int i = 0; i < _roomMembers.Count; i++)
			{
				if (_roomMembers[i].PlayfabID == playfabID)
				{
					_roomMembers[i].SetLook(lookString);
					return;
				}
			}
		}

		/// <summary>
		/// Any gesture, even an unknown one that falls through to default, first stops the avatar's
		/// current movement. The numbers are the durations passed for each animation or emotion;
		/// emoticons are shown as enlarged sprite comments with 0 as the duration.
		/// </summary>
		void OnPlayerEmotionMessageReceived(string playfabID, ChatMemberEmotions emotion)
		{
			for (int i = 0; i < _roomMembers.Count; i++)
			{
				if (_roomMembers[i].PlayfabID == playfabID)
				{
					_roomMembers[i].StopMovement();

					switch (emotion)
					{
						case ChatMemberEmotions.Neutral:
							_roomMembers[i].ShowEmotion(EmotionState.Neutral, 1f);
							break;
						case ChatMemberEmotions.Applaud:
							_roomMembers[i].SetAnimationState(CharacterState.Applauding, 3f);
							break;
						case ChatMemberEmotions.Wave:
							_roomMembers[i].SetAnimationState(CharacterState.Waving, 2.333f);
							break;
						case ChatMemberEmotions.Nodding:
							_roomMembers[i].SetAnimationState(CharacterState.Nodding, 1.5f);
							break;
						case ChatMemberEmotions.Shrug:
							_roomMembers[i].SetAnimationState(CharacterState.Shrugging, 1.5f);
							break;
						case ChatMemberEmotions.No:
							_roomMembers[i].SetAnimationState(CharacterState.Headshaking, 1.333f);
							break;
						case ChatMemberEmotions.Signal:
							_roomMembers[i].SetAnimationState(CharacterState.Signaling, 2.666f);
							break;
						case ChatMemberEmotions.Emoticon0:
							_roomMembers[i].MakeComment("<size=150%><sprite=\"icons\" name=\"emote1\">", 0f);
							break;
						case ChatMemberEmotions.Emoticon1:
							_roomMembers[i].MakeComment("<size=150%><sprite=\"icons\" name=\"emote3\">", 0f);
							break;
						case ChatMemberEmotions.Emoticon2:
							_roomMembers[i].MakeComment("<size=150%><sprite=\"icons\" name=\"emote4\">", 0f);
							break;
						case ChatMemberEmotions.Emoticon3:
							_roomMembers[i].MakeComment("<size=150%><sprite=\"icons\" name=\"emote5\">", 0f);
							break;
						case ChatMemberEmotions.Emoticon4:
							_roomMembers[i].MakeComment("<size=150%><sprite=\"icons\" name=\"emote6\">", 0f);
							break;
						case ChatMemberEmotions.ThumbUp:
							_roomMembers[i].SetAnimationState(CharacterState.ThumbUp, 1.666f);
							break;
						default:
							break;
					}
					break;
				}
			}
		}

		void OnPlayerMoveToMessageReceived(string playfabID, Vector3 moveToPos)
		{
			// Movement is only honoured in PreMeeting and MeetingFinished, the phases where
			// avatars stand in the lobby; in chair circle phases they stay seated.
			if ((VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.PreMeeting) && (VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.MeetingFinished)) return;

			for (int i = 0; i < _roomMembers.Count; i++)
			{
				if (_roomMembers[i].PlayfabID == playfabID)
				{
					_roomMembers[i].MoveTo(moveToPos);
					return;
				}
			}
		}

		void OnPlayerMoveDirMessageReceived(string playfabID, Vector3 direction)
		{
			// Same phase gate as the move-to handler.
			if ((VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.PreMeeting) && (VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.MeetingFinished)) return;

			for (int i = 0; i < _roomMembers.Count; i++)
			{
				if (_roomMembers[i].PlayfabID == playfabID)
				{
					_roomMembers[i].MoveDir(direction);
					return;
				}
			}
		}
		#endregion

		#region Room Transitions
		/// <summary>
		/// The trigger flag is set before any guard, so returning early still leaves the request
		/// pending for OnSceneLoaded.
		/// </summary>
		void TransitionToChairCircle()
		{
			_transitionToChairCircleTriggered = true;

			Debug.Log("TransitionToChairCircle " + VoiceChatRoomData.Settings.Type.ToString());
			if ((_currentPosition == Positions.ChairCircle)) return;
			// Lite rooms never use the chair circle.
			if (VoiceChatRoomData.Settings.Type == (int)RoomType.Lite) return;
			if (_meetingRoom == null) return;

			_currentPosition = Positions.ChairCircle;
			_transitionToChairCircleTriggered = false;

			// Room moves with argument 5, then each avatar walks to the chair whose index matches
			// its seat and sits.
			_meetingRoom.GotoChaircirclePosition(5f);

			for (int i = 0; i < _roomMembers.Count; i++)
			{
				var posIndex = _roomMembers[i].PositionIndex;
				if (posIndex >= 0)
				{
					_roomMembers[i].MoveTo(_meetingRoom.ChairCircle_Positions[posIndex], CharacterState.Sitting, true);
				}
				else
				{
					Debug.LogError("Room member doesn't have a PositionIndex Set!");
				}
			}
		}

		/// <summary>
		/// Unlike TransitionToChairCircle this has no deferral and dereferences _meetingRoom
		/// directly, so a scene with a MeetingRoom must already be loaded.
		/// </summary>
		void TransitionToLobby()
		{
			if ((_currentPosition == Positions.Lobby)) return;

			_currentPosition = Positions.Lobby;

			_meetingRoom.GotoStartPosition(5f);

			for (int i = 0; i < _roomMembers.Count; i++)
			{
				var posIndex = _roomMembers[i].PositionIndex;
				if (posIndex >= 0)
				{
					// Each avatar goes to the standing spot with the same index as its chair, so
					// seat order is kept between lobby and circle.
					_roomMembers[i].MoveTo(_meetingRoom.StandPositions[posIndex], CharacterState.Standing, false);
				}
				else
				{
					Debug.LogError("Room member doesn't have a PositionIndex Set!");
				}
			}
		}
		#endregion

		#region UI Callbacks

		private void OnAnswerNoPressed()
		{
			VoiceChatManager.PassMike();
		}

		private void OnAnswerYesPressed()
		{
			VoiceChatManager.AcceptMike();
		}

		private void OnPassMicPressed()
		{
			VoiceChatManager.PassMike();
		}
		#endregion

		#region GameLogic
		/// <summary>
		/// Reconciles avatars with the server list in two passes: drop avatars whose PlayfabID is
		/// gone, then create avatars for unknown PlayfabIDs.
		/// </summary>
		void OnPlayerListUpdated(List<PlayerData> newPlayerList)
		{
			//-- Remove Disconnected Players
			bool localPlayerIsReturnee = _roomMembers.Count == 0;

			// Walks backwards so RemoveAt does not shift unvisited entries.
			for (int i = _roomMembers.Count - 1; i >= 0; i--)
			{
				bool isConnected = false;
				for (int j = 0; j < newPlayerList.Count; j++)
				{
					if (newPlayerList[j].PlayfabID == _roomMembers[i].PlayfabID)
					{
						isConnected = true;
						break;
					}
				}
				if (!isConnected)
				{
					var posIndex = _roomMembers[i].PositionIndex;
					// The Contains check keeps an index from entering the pool twice.
					if (posIndex >= 0 && !_freePositions.Contains(posIndex))
					{
						_freePositions.Add(posIndex);
					}

					if (_meetingRoom != null)
					{
						// With a room present the departing avatar walks to the spawnpoint and
						// removes itself; otherwise it is destroyed at once.
						_roomMembers[i].WalkToAndDestroy(_meetingRoom.GetSpawnpoint().position);
					}
					else
					{
						Destroy(_roomMembers[i].gameObject);
					}

					_roomMembers.RemoveAt(i);
				}
			}

			//-- Add New Players
			for (int i = 0; i < newPlayerList.Count; i++)
			{
				bool roomMemberExists = false;
				for (int j = 0; j < _roomMembers.Count; j++)
				{
					if (_roomMembers[j].PlayfabID == newPlayerList[i].PlayfabID)
					{
						roomMemberExists = true;
						break;
					}
				}

				if (!roomMemberExists)
				{
					bool isLocalPlayer = VoiceChatRoomData.LocalPlayerPlayfabID == newPlayerList[i].PlayfabID;

					VoiceChatRoomMember newRoomMember = Instantiate(_voiceChatRoomMemberPrefab);

					int posIndex = 0;
					// Takes the lowest free index from the end of the pool; with an empty pool the
					// error is logged and the new avatar falls back to seat 0.
					if (_freePositions.Count > 0)
					{
						posIndex = _freePositions[_freePositions.Count - 1];
						_freePositions.RemoveAt(_freePositions.Count - 1);
					}
					else
					{
						Debug.LogError("No free position left!!");
					}

					newRoomMember.PositionIndex = posIndex;

					// Spawning needs _meetingRoom for its spawnpoint.
					newRoomMember.SpawnCharacter(_meetingRoom.GetSpawnpoint(), isLocalPlayer);
					newRoomMember.name = "VoiceChatRoomMember (" + newPlayerList[i].DisplayName + ")";
					newRoomMember.PlayfabID = newPlayerList[i].PlayfabID;

					// A cached look wins; otherwise SetRandomLook is given the player's PlayfabID.
					if (PlayerLooksCache.TryGetValue(newRoomMember.PlayfabID, out string playerLook))
					{
						newRoomMember.SetLook(playerLook);
					}
					else
					{
						newRoomMember.SetRandomLook(newPlayerList[i].PlayfabID);
					}

					if (newRoomMember.HasJustEntered)
					{
						// True only for other players found during the first update after
						// IntroductionComplete: they are placed directly with PhaseTo and stay
						// silent, while the local player and later arrivals walk in.
						bool silentJoin = localPlayerIsReturnee && !isLocalPlayer;

						// The PreMeeting and MeetingFinished phases use standing spots; every other
						// phase uses the chair circle. This matches where TransitionToLobby and
						// TransitionToChairCircle put the existing members.
						if ((VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.PreMeeting) || (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.MeetingFinished))
						{
							if (silentJoin)
							{
								newRoomMember.PhaseTo(_meetingRoom.StandPositions[posIndex], CharacterState.Waving);
							}
							else
							{
								newRoomMember.MoveTo(_meetingRoom.StandPositions[posIndex], CharacterState.Waving, false);
							}
						}
						else
						{
							if (silentJoin)
							{
								newRoomMember.PhaseTo(_meetingRoom.ChairCircle_Positions[posIndex], CharacterState.Sitting);
							}
							else
							{
								newRoomMember.MoveTo(_meetingRoom.ChairCircle_Positions[posIndex], CharacterState.Sitting, true);
							}
						}

						// Avoid when the local player joins, else all users would sign in at one
						if (!silentJoin)
						{
							newRoomMember.MakeComment(Localizer.Instance["Comment_HalloIchBin"] + newPlayerList[i].DisplayName, 2f);
						}
						// Cleared so the entry handling runs only once per avatar.
						newRoomMember.HasJustEntered = false;
					}

					if (isLocalPlayer)
					{
						// playerLook is only set when the cache had an entry, so a random look
						// leaves the portrait as it was.
						if (!string.IsNullOrEmpty(playerLook))
						{
							_voiceChatControls.SetPortraitLook(playerLook);
						}
					}

					_roomMembers.Add(newRoomMember);
				}
			}
		}
		#endregion
	}
}
