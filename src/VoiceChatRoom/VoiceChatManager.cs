/*
 * Runs the client side of a turn-based voice meeting room: Vivox carries voice plus short text
 * messages between players, while PlayFab shared group data and cloud script functions hold the
 * room state, settings and member list. Each text message is one type character followed by its
 * content. Received messages update the shared data in VoiceChatRoomData and raise the static
 * events the UI listens to. Local actions call a cloud function, apply the returned room state
 * locally and then broadcast it, because a client ignores its own messages on receipt. Update
 * drives phase timeouts, and a coroutine started on joining sends or watches alive messages and
 * drops players who are missing from audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Basics;
using CALMENO;
using DG.Tweening;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Rendering;
using Vivox;
using VivoxUnity;
using PlayFab;
using PlayFab.Json;

namespace VoiceChatRoom
{
    /// <summary>
    /// The static methods that start coroutines reach the scene object through _instance and return
    /// without effect while it is null; the Send methods and SetRoomState do not need it.
    /// </summary>
    public class VoiceChatManager : MonoBehaviour
    {
        /// <summary>
        /// OnPlayerListUpdated is always passed VoiceChatRoomData.MemberList itself, so handlers
        /// see later changes to that same list.
        /// </summary>
        public static event Action<RoomState> OnRoomStateUpdated;
        public static event Action<RoomSettings> OnRoomSettingsUpdated;
        public static event Action OnGlobalTimerOver;
        public static event Action<List<PlayerData>> OnPlayerListUpdated;
        /// <summary>
        /// Both move events carry values on the x/z plane with y set to 0, rounded to hundredths by
        /// the text encoding; the first is a target point, the second a direction.
        /// </summary>
        public static event Action<string, Vector3> OnPlayerMoveToMessageReceived;
        public static event Action<string, Vector3> OnPlayerMoveDirMessageReceived;
        public static event Action<string, ChatMemberEmotions> OnPlayerEmotionMessageReceived;
        public static event Action<string, string> OnPlayerLookChanged;

        /// <summary>
        /// Set in Awake; when several instances exist, the one whose Awake ran last is used.
        /// </summary>
        private static VoiceChatManager _instance;
        /// <summary>
        /// Kept so the look can be sent again every time a new participant joins the channel.
        /// </summary>
        private string _myCharacterLook;
        /// <summary>
        /// IDs waiting to be reported to the server by PlayerLeftCoroutine; PlayerLeft adds no
        /// duplicates, and a participant who joins again is removed unless the coroutine has
        /// already taken it.
        /// </summary>
        private List<string> _leavingPlayersTitleIDs = new List<string>();

        /// <summary>
        /// Seconds that must pass between two emotions sent by this client, measured in unscaled
        /// time so pausing or time scaling has no effect.
        /// </summary>
        private const float MIN_TIME_BETWEEN_EMOTIONS = 1.5f;
        private static float _emotionSendingBlockedUntil;

        /// <summary>
        /// Non-null only while a PlayerLeftTask request is in flight; PlayerLeft uses it to avoid
        /// starting a second drain coroutine.
        /// </summary>
        private PlayerLeftTask _playerLeftTask;

        /// <summary>
        /// True from sending progressFromPrePhase until its callback, so Update, which checks the
        /// condition every frame, keeps only one request open at a time.
        /// </summary>
        private bool _progressMeetingAlreadySent;

        /// <summary>
        /// Makes OnGlobalTimerOver fire once per MeetingFinished countdown instead of on every
        /// frame after it runs out.
        /// </summary>
        private bool _globalTimeOverAlreadySent;

        /// <summary>
        /// Time.time of the last alive message ("7") from another client; CheckForPlayerTimeouts
        /// compares it against a 21 second limit.
        /// </summary>
        private float _lastAliveMessageTime;

        /// <summary>
        /// Kept so that joining a room again stops the previous timeout loop before a new one
        /// starts.
        /// </summary>
        private Coroutine _playerTimeOutCheckCoroutine;

        /// <summary>
        /// Each is non-null while its request runs; both PassMike and AcceptMike refuse to start
        /// while either one is set, so the two never overlap.
        /// </summary>
        private PassMikeTask _passMikeTask;
        private AcceptMikeTask _acceptMikeTask;
        
        /// <summary>
        /// _feedbackTask is shared by the three feedback calls, so want, allow/disallow and end
        /// feedback are mutually exclusive; the other two tasks guard their own call only.
        /// </summary>
        private GenericRoomCloudfunctionTask _feedbackTask;
        private GenericRoomCloudfunctionTask _advanceFromExchangePhaseTask;
        private GenericRoomCloudfunctionTask _progressDirectlyToMeetingFinishedTask;

        private GetMemberListTask _getMemberListTask;
        /// <summary>
        /// Set when a member list refresh is requested while one is running;
        /// UpdatePlayerListCoroutine then runs another pass instead of starting a second coroutine.
        /// </summary>
        private bool _repeatUpdatePlayerListTask;

        /// <summary>
        /// Registers the state handlers with this object as owner, so ResetMainMenuScene can drop
        /// all of them with one call; the reset handler is wrapped in a lambda so its optional
        /// parameter stays null.
        /// </summary>
        private void Awake()
        {
            _instance = this;

            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.ResetToMainmenu }, null, null, () => ResetMainMenuScene(), null, this);
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.RequestMicrophonePermissionSuccess }, null, null, MicrophonePermissionSuccessful, null, this);
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.LoginSuccessful }, null, null, LoginSuccessful, null, this);
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.JoinRoomSucessful }, null, null, JoinedRoomSuccessful, null, this);

            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.Quit }, null, null, Quit, null, this);

            // ResetMainMenuScene removes exactly these five subscriptions again.
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;

            vivox.OnParticipantAddedEvent += VivoxOnOnParticipantAddedEvent;
            vivox.OnParticipantRemovedEvent += VivoxOnOnParticipantRemovedEvent;
            vivox.OnTextMessageLogReceivedEvent += VivoxOnOnTextMessageLogReceivedEvent;

            vivox.AudioInputDevices.AvailableDevices.AfterKeyAdded += OnVivoxInputDeviceKeyAdded;
            vivox.AudioOutputDevices.AvailableDevices.AfterKeyAdded += OnVivoxOutputDeviceKeyAdded;
        }

        /// <summary>
        /// When Vivox reports a new input device, makes it active if its name equals the device
        /// name saved in PlayerPrefs; devices that appear later than the saved one are ignored, and
        /// nothing happens when no name was saved.
        /// </summary>
        private void OnVivoxInputDeviceKeyAdded(object sender, KeyEventArg<string> e)
        {
            if (!PlayerPrefs.HasKey("AudioInputDevice")) return;
            string savedDeviceName = PlayerPrefs.GetString("AudioInputDevice");
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            var audioInputDevices = vivox.AudioInputDevices;
            // The key is looked up again in the collection, so an entry removed before this
            // handler runs is skipped instead of read.
            if (!audioInputDevices.AvailableDevices.ContainsKey(e.Key)) return;
            var newDevice = audioInputDevices.AvailableDevices[e.Key];
            if (savedDeviceName == newDevice.Name)
            {
                audioInputDevices.BeginSetActiveDevice(newDevice, ar =>
                {
                    // EndSetActiveDevice is only called for a completed async result; otherwise
                    // the switch is not finished here.
                    if (ar.IsCompleted) audioInputDevices.EndSetActiveDevice(ar);
                });
            }
        }
        /// <summary>
        /// Same as the input handler, using the saved "AudioOutputDevice" name and the output
        /// device collection.
        /// </summary>
        private void OnVivoxOutputDeviceKeyAdded(object sender, KeyEventArg<string> e)
        {
            if (!PlayerPrefs.HasKey("AudioOutputDevice")) return;
            string savedDeviceName = PlayerPrefs.GetString("AudioOutputDevice");
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            var audioOutputDevices = vivox.AudioOutputDevices;
            if (!audioOutputDevices.AvailableDevices.ContainsKey(e.Key)) return;
            var newDevice = audioOutputDevices.AvailableDevices[e.Key];
            if (savedDeviceName == newDevice.Name)
            {
                audioOutputDevices.BeginSetActiveDevice(newDevice, ar =>
                {
                    if (ar.IsCompleted) audioOutputDevices.EndSetActiveDevice(ar);
                });
            }
        }

        /// <summary>
        /// Waits one frame before entering Mainmenu, so Start methods of other objects in the scene
        /// have run before state actions fire.
        /// </summary>
        private IEnumerator Start()
        {
            yield return null;
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Mainmenu);
        }

        /// <summary>
        /// Leaves the room completely: unhooks this object, disconnects all Vivox channels, clears
        /// the room data, resets the state machine and reloads the scene.
        /// </summary>
        private void ResetMainMenuScene(VoiceChatStates[] setStates = null)
        {
            Debug.Log("Resetting to main menu...");

            // Removing this object's state actions first means the state changes below cannot call
            // back into its handlers.
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);

            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.OnParticipantAddedEvent -= VivoxOnOnParticipantAddedEvent;
            vivox.OnParticipantRemovedEvent -= VivoxOnOnParticipantRemovedEvent;
            vivox.OnTextMessageLogReceivedEvent -= VivoxOnOnTextMessageLogReceivedEvent;
            vivox.AudioInputDevices.AvailableDevices.AfterKeyAdded -= OnVivoxInputDeviceKeyAdded;
            vivox.AudioOutputDevices.AvailableDevices.AfterKeyAdded -= OnVivoxOutputDeviceKeyAdded;



            vivox.DisconnectAllChannels();
            
            VoiceChatRoomData.Clear();

            // A null argument becomes an empty array, so no state stays set; PlayerLeft and
            // CheckForPlayerTimeouts pass DisconnectedUnknownError so that state survives the
            // reset.
            MultiStateMachine<VoiceChatStates>.ResetStatesTo(setStates ?? new VoiceChatStates[] { });

            // GetSceneAt(0) is the first loaded scene, so its build index reloads the scene this
            // manager lives in when it is the only one loaded.
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetSceneAt(0).buildIndex);
        }

        /// <summary>
        /// Decodes incoming channel text: the first character selects the message type and the rest
        /// is its content, e.g. "2123|-50" gives type '2' and content "123|-50".
        /// </summary>
        private void VivoxOnOnTextMessageLogReceivedEvent(string sender, IChannelTextMessage channeltextmessage)
        {
            // Own messages are skipped, which is why every sender here applies its change locally
            // before or after sending.
            if (!channeltextmessage.FromSelf)
            {
                char messageType = channeltextmessage.Message[0];
                string messageContent = channeltextmessage.Message.Substring(1);
                switch (messageType)
                {
                    //room state message: reload the room state from the shared group
                    case '1':
                        UpdateRoomStateFromSharedGroup();
                        break;
                    //emotion message
                    case '3':
                        // With no subscribers the content is not even parsed.
                        if(OnPlayerEmotionMessageReceived == null) break;
                        ChatMemberEmotions emotion;
                        // Maps "0" to Neutral through "12" to ThumbUp; any other content logs an
                        // error and returns without raising the event.
                        switch (messageContent)
                        {
                            case "0":
                                emotion = ChatMemberEmotions.Neutral;
                                break;
                            case "1":
                                emotion = ChatMemberEmotions.Wave;
                                break;
                            case "2":
                                emotion = ChatMemberEmotions.Applaud;
                                break;
                            case "3":
                                emotion = ChatMemberEmotions.Shrug;
                                break;
                            case "4":
                                emotion = ChatMemberEmotions.Nodding;
                                break;
                            case "5":
                                emotion = ChatMemberEmotions.No;
                                break;
                            case "6":
                                emotion = ChatMemberEmotions.Signal;
                                break;
                            case "7":
                                emotion = ChatMemberEmotions.Emoticon0;
                                break;
                            case "8":
                                emotion = ChatMemberEmotions.Emoticon1;
                                break;
                            case "9":
                                emotion = ChatMemberEmotions.Emoticon2;
                                break;
                            case "10":
                                emotion = ChatMemberEmotions.Emoticon3;
                                break;
                            case "11":
                                emotion = ChatMemberEmotions.Emoticon4;
                                break;
                            case "12":
                                emotion = ChatMemberEmotions.ThumbUp;
                                break;
                            default:
                                Debug.LogError("received set emotion message, but the content didn't map to any emotion.");
                                return;
                        }
                        OnPlayerEmotionMessageReceived(channeltextmessage.Sender.Name, emotion);
                        break;
                    //character look message
                    case '4':
                        // GetOrCreateMember adds an unknown sender; the event is raised only when
                        // the look actually changes, so repeated sends of the same look raise
                        // nothing.
                        PlayerData member = VoiceChatRoomData.GetOrCreateMember(channeltextmessage.Sender.Name);
                        if (member.CharacterLook != messageContent)
                        {
                            member.CharacterLook = messageContent;
                            VoiceChatRoomData.SetMemberData(member);
                            OnPlayerLookChanged?.Invoke(channeltextmessage.Sender.Name, messageContent);
                        }
                        break;

                    //move player message
                    //move to coordinates message
                    case '2':
                    //move to direction message
                    case '5':
                        // Content must be exactly two integers separated by '|', in hundredths of
                        // a unit; "123|-50" becomes (1.23, 0, -0.5). Anything else is logged and
                        // dropped.
                        string[] values = messageContent.Split('|');
                        if (values.Length != 2)
                        {
                            Debug.LogError("received move to message with invalid coordinate content");
                            break;
                        }
                        int x = 0;
                        int y = 0;
                        if (!(int.TryParse(values[0], out x) && int.TryParse(values[1], out y)))
                        {
                            Debug.LogError("received move to message with invalid coordinate content");
                            break;
                        }
                        // Type '2' is decoded as a target point and '5' as a direction; the
                        // parsing above is shared.
                        if (messageType == '2')
                        {
                            var newWorldCoordinate = new Vector3(x / 100f, 0f, y / 100f);
                            OnPlayerMoveToMessageReceived(channeltextmessage.Sender.Name, newWorldCoordinate);
                        }
                        else if (messageType == '5')
                        {
                            var direction = new Vector3(x / 100f, 0, y / 100f);
                            OnPlayerMoveDirMessageReceived(channeltextmessage.Sender.Name, direction);
                        }
                        break;
                    
                    //update ready player list
                    case '6':
                        // The content is the quoted ID list that SetPlayerReadyList parses.
                        SetPlayerReadyList(messageContent);
                        break;
                    
                    //update member list
                    case '8':
                        // Content is ignored; the member list is fetched again from the shared
                        // group.
                        UpdatePlayerListFromSharedGroup();
                        break;
                    
                    //alive message
                    case '7':
                        // Any alive message from another client resets the timer, whoever sent it.
                        _lastAliveMessageTime = Time.time;
                        break;
                }
            }
        }

        /// <summary>
        /// Encodes x and z in hundredths and drops y; the int cast truncates toward zero, so
        /// (1.239, 4, -0.505) sends "2123|-50".
        /// </summary>
        public static void SendMoveToMessage(Vector3 newWorldCoordinate)
        {
            int x = (int)(newWorldCoordinate.x * 100f);
            int y = (int)(newWorldCoordinate.z * 100f);
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage($"2{x}|{y}", vivox.TransmittingSession.Channel);
        }

        /// <summary>
        /// Uses the same hundredths encoding as SendMoveToMessage under type '5'.
        /// </summary>
        public static void SendMoveInDirectionMessage(Vector3 direction)
        {
            int x = (int)(direction.x * 100f);
            int y = (int)(direction.z * 100f);
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage($"5{x}|{y}", vivox.TransmittingSession.Channel);
        }

        /// <summary>
        /// Drops the call silently while throttled: an emotion sent at 10.0 s blocks further sends
        /// until 11.5 s, so a call at 11.2 s does nothing. The local event is raised here because
        /// the receiver skips this client's own message.
        /// </summary>
        public static void SendEmotionMessage(ChatMemberEmotions emotion)
        {
            if (Time.unscaledTime < _emotionSendingBlockedUntil) return;
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage("3"+((int)emotion), vivox.TransmittingSession.Channel);
            OnPlayerEmotionMessageReceived?.Invoke(VoiceChatRoomData.LocalPlayerPlayfabID, emotion);
            _emotionSendingBlockedUntil = Time.unscaledTime + MIN_TIME_BETWEEN_EMOTIONS;
        }

        /// <summary>
        /// Stores the look for resending on joins, updates the local member entry when the local ID
        /// is known, and always broadcasts the look, even when it did not change.
        /// </summary>
        public static void SetCharacterLook(string characterLook)
        {
            if (_instance != null)
            {
                _instance._myCharacterLook = characterLook;
            }

            // Before login the ID is empty, so only the stored field and the broadcast take
            // effect.
            if (!string.IsNullOrEmpty(VoiceChatRoomData.LocalPlayerPlayfabID))
            {
                PlayerData member = VoiceChatRoomData.GetOrCreateMember(VoiceChatRoomData.LocalPlayerPlayfabID);
                if (member.CharacterLook != characterLook)
                {
                    member.CharacterLook = characterLook;
                    VoiceChatRoomData.SetMemberData(member);
                    OnPlayerLookChanged?.Invoke(VoiceChatRoomData.LocalPlayerPlayfabID, characterLook);
                }
            }
            
            SendCharacterLookToAll(characterLook);
        }

        /// <summary>
        /// Sent as "4" followed by the look string unchanged.
        /// </summary>
        private static void SendCharacterLookToAll(string characterLook)
        {
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage("4" + characterLook, vivox.TransmittingSession.Channel);
        }

        /// <summary>
        /// The Vivox user name is compared with PlayFab IDs, so only participants in the member
        /// list count; their property handler is removed before PlayerLeft runs.
        /// </summary>
        private void VivoxOnOnParticipantRemovedEvent(string username, ChannelId channel, IParticipant participant)
        {
            Debug.Log($"Vivox Participant Removed event for {username}. Roomstate: {VoiceChatRoomData.CurrentRoomState.Phase}");
            string playerTitleID = username;
            for (int i = 0; i < VoiceChatRoomData.MemberList.Count; i++)
            {
                if (VoiceChatRoomData.MemberList[i].PlayfabID == playerTitleID)
                {
                    participant.PropertyChanged -= ParticipantOnPropertyChanged;
                    PlayerLeft(playerTitleID);
                    break;
                }
            }
        }

        /// <summary>
        /// Handles a player leaving: removing this client resets to the main menu, while any other
        /// ID is dropped from the member list and queued for the server.
        /// </summary>
        private void PlayerLeft(string playerPlayfabID)
        {
            if (playerPlayfabID == VoiceChatRoomData.LocalPlayerPlayfabID)
            {
                Debug.LogError("PlayerLeft was called with our own ID! That means that everyone else thinks we are disconnected, " +
                    "so we indeed have to disconnect.");
                ResetMainMenuScene(new[] { VoiceChatStates.DisconnectedUnknownError });
            }
            else
            {
                // Captured before the removal so the check below can tell whether this client has
                // just become the first player.
                bool amIFirstPlayer = VoiceChatRoomData.AmIFirstPlayer();
                
                for (int i = 0; i < VoiceChatRoomData.MemberList.Count; i++)
                {
                    if (VoiceChatRoomData.MemberList[i].PlayfabID == playerPlayfabID)
                    {
                        VoiceChatRoomData.MemberList.RemoveAt(i);
                        break;
                    }
                }

                // Puts the alive timer 5 seconds in the past: with the 21 second limit, the first
                // player in the list then has about 16 seconds to send an alive message before
                // being dropped too. An older timestamp is moved forward by this.
                _lastAliveMessageTime = Time.time - 5f;
                
                OnPlayerListUpdated?.Invoke(VoiceChatRoomData.MemberList);
                
                // Queued even when this client is not the first player, so a client that takes
                // over later still reports it.
                if(!_leavingPlayersTitleIDs.Contains(playerPlayfabID)) _leavingPlayersTitleIDs.Add(playerPlayfabID);

                //if this was the first player, we have to progress the game state
                if (VoiceChatRoomData.AmIFirstPlayer())
                {
                    // StartCoroutine runs the coroutine up to its first yield at once, so
                    // _playerLeftTask is set before this returns; later calls only add IDs that
                    // the running loop drains.
                    if (_playerLeftTask == null)
                    {
                        StartCoroutine(PlayerLeftCoroutine());
                    }

                    //as a new first player we should also send an alive message immediately
                    if (!amIFirstPlayer)
                    {
                        VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
                        vivox.SendTextMessage("7", vivox.TransmittingSession.Channel);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a participant joining: schedules a member list refresh, takes the ID off the
        /// leaving queue, resends this client's look and starts watching the participant's
        /// properties.
        /// </summary>
        private void VivoxOnOnParticipantAddedEvent(string username, ChannelId channel, IParticipant participant)
        {
            Debug.Log("VivoxOnParticipantAddedEvent(" + username + ")");
            // Only inside a room; the refresh waits one second after the join event.
            if (MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.InsideRoom))
            {
                //whenever a new player joins, update the player list
                ExecutionDelayer.ExecuteInSeconds(1.0f, UpdatePlayerListFromSharedGroup);
            }
            _leavingPlayersTitleIDs.Remove(username);

            if (!string.IsNullOrEmpty(_myCharacterLook))
            {
                SendCharacterLookToAll(_myCharacterLook);
            }
            // Removed again in the participant removed handler.
            participant.PropertyChanged += ParticipantOnPropertyChanged;
        }

        /// <summary>
        /// The removed handler is given a null channel; that parameter is not read there.
        /// </summary>
        private void ParticipantOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //This callback is wired to, but doesnt get called... if someone abruptly disconnects from vivox (i.e. because their android app got killed ,
            //vivox will think that the player just mutes themselves. See here:
            //https://docs.unity.com/vivox/en/legacy/manual/unity-sdk/users#understand-when-participants-add-or-remove

            //For now: when the inAudio property of a participant changes, there is another pretty strong indication that the participant left
            //Then if this person is in our member list, we raise the removed person event manually.
            
            if (e.PropertyName == "InAudio")
            {
                Debug.Log("InAudio property changed! That indicates that a participant has been abruptly disconnected.");
                var participant = sender as IParticipant;
                if (participant == null)
                {
                    Debug.LogError("Got ParticipantProperty changed event, but the event sender is no IParticipant!");
                    return;
                }
                // A change to true means the participant is back in audio, so nothing is removed.
                if (participant.InAudio)
                {
                    Debug.Log("The InAudio property changed to true! So the participant probably didn't leave after all...");
                    return;
                }

                // Participants outside the member list are only logged, never removed.
                bool participantInMemberList = false;
                for (int i = 0; i < VoiceChatRoomData.MemberList.Count; i++)
                {
                    if (VoiceChatRoomData.MemberList[i].PlayfabID == participant.Account.Name)
                    {
                        participantInMemberList = true;
                        break;
                    }
                }
                
                if (participantInMemberList)
                {
                    Debug.Log("Found participant in member list, triggering the removed event.");
                    VivoxOnOnParticipantRemovedEvent(participant.Account.Name, null, participant);
                }
                else
                {
                    Debug.Log("Didn't find participant in member list!");
                }
            }
        }

        /// <summary>
        /// Clears both permission states and returns to the main menu.
        /// </summary>
        private void MicrophonePermissionSuccessful()
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.RequestMicrophonePermission);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.RequestMicrophonePermissionSuccess);
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Mainmenu);
        }

        /// <summary>
        /// When at most this client is in the member list, reports itself as leaving so the server
        /// side is updated; with other members present nothing is sent here.
        /// </summary>
        private void OnApplicationQuit()
        {
            if (VoiceChatRoomData.MemberList.Count <= 1)
            {
                _leavingPlayersTitleIDs.Add(VoiceChatRoomData.LocalPlayerPlayfabID);
                StartCoroutine(PlayerLeftCoroutine());
            }
        }

        /// <summary>
        /// Drains the leaving queue: each pass copies and clears the list before waiting, so IDs
        /// added meanwhile go into the next pass. If A is reported and B is added while waiting, a
        /// second pass sends [B]. The last non-empty room state is kept and broadcast after the
        /// loop.
        /// </summary>
        private IEnumerator PlayerLeftCoroutine()
        {
            string newRoomState = null;
            while (_leavingPlayersTitleIDs.Count > 0)
            {
                _playerLeftTask = new PlayerLeftTask();
                string[] playerIDs = _leavingPlayersTitleIDs.ToArray();
                _leavingPlayersTitleIDs.Clear();
                yield return _playerLeftTask.PlayersLeft(playerIDs);
                if (!string.IsNullOrEmpty(_playerLeftTask.NewRoomState))
                {
                    newRoomState = _playerLeftTask.NewRoomState;
                }

                _playerLeftTask = null;
            }
            if (!string.IsNullOrEmpty(newRoomState))
            {
                SetRoomStateAndSendToOtherPlayers(newRoomState);
            }
            // "8" is sent even when no room state came back, so other clients refetch the member
            // list.
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage("8", vivox.TransmittingSession.Channel);
        }
        
        /// <summary>
        /// Checks timers every frame against server time and lets the responsible client call the
        /// cloud function that moves the room on; the task fields keep repeated frames from sending
        /// duplicates.
        /// </summary>
        void Update()
        {
            //first, check for meeting end-time
            if (VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.MeetingFinished &&
                VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.PreMeeting &&
                VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.PreFinishingRound &&
                VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.FinishingRound)
            {
                // Outside pre-meeting, pre-finishing, finishing and finished phases, the first
                // player ends the meeting once server time passes StartTime plus
                // TotalMeetingDuration, skipping the phase logic for this frame.
                if ((long)VoiceChatRoomData.GetCurrentServerTime() > (long)VoiceChatRoomData.CurrentRoomState.StartTime + (long)VoiceChatRoomData.Settings.TotalMeetingDuration
                    && VoiceChatRoomData.AmIFirstPlayer())
                {
                    ProgressDirectlyToMeetingFinishedPhase();
                    return;
                }
            }


            RoomPhase roomPhase = VoiceChatRoomData.CurrentRoomState.Phase;
            switch (roomPhase)
            {
                case RoomPhase.PreMeeting:
                case RoomPhase.PreLightningRound:
                case RoomPhase.PreExchangeRound:
                case RoomPhase.PreFinishingRound:
                    bool timeUp = false;
                    // PreMeeting ends at the absolute StartTime; other pre phases time out
                    // relative to CurrentStartTime.
                    if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.PreMeeting)
                    {
                        timeUp = (long)VoiceChatRoomData.GetCurrentServerTime() > (long)VoiceChatRoomData.CurrentRoomState.StartTime;
                    }
                    else
                    {
                        int timeoutSeconds = 0;
                        if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.PreLightningRound) timeoutSeconds = (int)VoiceChatConstants.PreLightningTime;
                        if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.PreExchangeRound) timeoutSeconds = (int)VoiceChatConstants.PreExchangeTime;
                        if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.PreFinishingRound) timeoutSeconds = (int)VoiceChatConstants.PreFinishingTime;

                        // The comparison is >=, so with a CurrentStartTime of 1000 and a timeout
                        // of 10 seconds, timeUp is true from server time 1010 on.
                        timeUp = (long)(VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.CurrentStartTime) >= timeoutSeconds;

                        // During the pre phases after PreMeeting the local microphone is forced
                        // off on every frame it is found on.
                        if (!VivoxVoiceManager.Instance.Muted)
                        {
                            VivoxVoiceManager.Instance.Muted = true;
                        }
                    }
                    // Only the first player sends progressFromPrePhase; the flag is set after the
                    // call and cleared by both callbacks.
                    if (!_progressMeetingAlreadySent & timeUp && VoiceChatRoomData.AmIFirstPlayer())
                    {
                        PlayFabClientAPI.ExecuteCloudScript(
                        new ExecuteCloudScriptRequest
                        {
                            FunctionName = "progressFromPrePhase",
                            GeneratePlayStreamEvent = true, // Optional - Shows this event in PlayStream - Request/Response parameters can be seen in PlayStream events in the launcher
                            FunctionParameter = new { VoiceChatRoomData.PlayfabSharedGroupID },
                        },
                        ProgressMeetingResultCallback,
                        (PlayFabError error) =>
                        {
                            Debug.LogError("progressFromPrePhase cloudscript had an error: "+error);
                            // Clearing the flag lets the next frame send the request again.
                            _progressMeetingAlreadySent = false;
                        });
                        _progressMeetingAlreadySent = true;
                    }
                    break;
                case RoomPhase.LightningRound:
                case RoomPhase.ExchangeRound:
                case RoomPhase.FinishingRound:
                    string currentPlayer = VoiceChatRoomData.CurrentRoomState.CurrentPlayer;
                    bool amICurrentPlayer = VoiceChatRoomData.LocalPlayerPlayfabID == currentPlayer;
                    int timeElapsed = (int)(VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.CurrentStartTime);
                    // Every talking round is timed except the exchange round in freeflow mode.
                    if (VoiceChatRoomData.CurrentRoomState.Phase != RoomPhase.ExchangeRound || !VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow)
                    {
                        uint timeoutDuration = 0;
                        // The player state is checked before the phase, so PreTalk, waiting and
                        // receiving feedback timeouts override the phase talk time.
                        // ExchangeSpeakTime is in minutes: 2.5 gives 150 seconds, and since the
                        // check is strict and the elapsed time is truncated to whole seconds, it
                        // fires at 151.
                        if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk)
                        {
                            timeoutDuration = VoiceChatConstants.MikeAcceptTime;
                        }
                        else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackWaiting)
                        {
                            timeoutDuration = VoiceChatConstants.FeebackWaitingTime;
                        }
                        else if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback)
                        {
                            timeoutDuration = VoiceChatConstants.FeedbackReceivingTime;
                        }
                        else if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.LightningRound)
                        {
                            timeoutDuration = VoiceChatConstants.LightningTalkTime;
                        }
                        else if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound)
                        {
                            timeoutDuration = (uint)(VoiceChatRoomData.Settings.ExchangeSpeakTime * 60f);
                        }
                        else if (VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.FinishingRound)
                        {
                            timeoutDuration = VoiceChatConstants.FinishingTalkTime;
                        }

                        if (timeElapsed > timeoutDuration)
                        {
                            // After a timeout the current player ends feedback they receive, the
                            // first player moves on from an exchange round stuck in PreTalk, and
                            // otherwise the current player gives the microphone away.
                            if (amICurrentPlayer && VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback)
                            {
                                EndFeedback();
                            }
                            else if (VoiceChatRoomData.AmIFirstPlayer() && VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound
                                && VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk)
                            {
                                AdvanceFromExchangePhase();
                            }
                            else if (amICurrentPlayer)
                            {
                                PassMike();
                            }
                        }
                    }
                    //BEGIN freeflow
                    else if (VoiceChatRoomData.AmIFirstPlayer())
                    {
                        // In freeflow only the first player acts, ending the exchange once
                        // TotalMeetingDuration seconds have passed since StartTime.
                        int timeElapsedTotal = (int)(VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.StartTime);
                        int timeLeft = VoiceChatRoomData.Settings.TotalMeetingDuration - timeElapsedTotal;
                        if (timeLeft <= 0)
                        {
                            AdvanceFromExchangePhase();
                        }
                    }
                    break;

                case RoomPhase.MeetingFinished:
                    // Counts down PostMeetingTime from the moment the finished phase began.
                    int timeElapsedForever = (int)(VoiceChatRoomData.GetCurrentServerTime() - VoiceChatRoomData.CurrentRoomState.CurrentStartTime);
                    int timeLeftForever = VoiceChatConstants.PostMeetingTime - timeElapsedForever;
                    // Clearing the flag while time remains lets a later MeetingFinished state with
                    // a new CurrentStartTime fire the event again.
                    if (timeLeftForever > 0) _globalTimeOverAlreadySent = false;
                    if (timeLeftForever <= 0 && !_globalTimeOverAlreadySent)
                    {
                        OnGlobalTimerOver();
                        _globalTimeOverAlreadySent = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Handles the progressFromPrePhase result; only a "result" value of "2" together with
        /// "currentRoomState" applies and broadcasts a new state.
        /// </summary>
        private void ProgressMeetingResultCallback(ExecuteCloudScriptResult result)
        {
            // Cleared first, so every exit path lets Update retry, including a "2" result without
            // a room state.
            _progressMeetingAlreadySent = false;

            JsonObject jsonResult = (JsonObject)result.FunctionResult;
            object returnObj;
            if (jsonResult.TryGetValue("result", out returnObj))
            {
                if ((string)returnObj == "2")
                {
                    if (jsonResult.TryGetValue("currentRoomState", out returnObj))
                    {
                        Debug.Log("progressFromPrePhase cloudfunction executed successfully");
                        SetRoomStateAndSendToOtherPlayers((string)returnObj);
                    }
                }
                else
                {
                    Debug.LogError("Error in 'progressFromPrePhase' cloudscript function. Check playfab playstream.");
                    _progressMeetingAlreadySent = false;
                }
            }
            else
            {
                Debug.LogError("Error in 'progressFromPrePhase' cloudscript function. Check playfab playstream.");
                _progressMeetingAlreadySent = false;
            }
        }

        /// <summary>
        /// Fetches the "CurrentRoomState" key and applies it with SetRoomState without
        /// broadcasting; it is the reaction to other clients' state messages and runs on joining.
        /// </summary>
        public static void UpdateRoomStateFromSharedGroup()
        {
            if (_instance)
            {
                _instance.StartCoroutine(UpdateRoomStateFromSharedGroupSequence());
            }
        }
        
        private static IEnumerator UpdateRoomStateFromSharedGroupSequence()
        {
            PlayfabGetSharedGroupDataTask getRoomStateTask = new PlayfabGetSharedGroupDataTask();
            yield return getRoomStateTask.GetSharedGroupData(VoiceChatRoomData.PlayfabSharedGroupID, "CurrentRoomState");
            if(getRoomStateTask.Result == PlayfabGetSharedGroupDataTask.Results.DataRetrievedSuccessfully)
            {
                SetRoomState(getRoomStateTask.Value);
            }
            else
            {
                Debug.LogError("Tried to update the CurrentRoomState from SharedGroupData, but encountered an error.");
            }
        }

        /// <summary>
        /// Fetches the room settings keys from the shared group and fills
        /// VoiceChatRoomData.Settings, then raises OnRoomSettingsUpdated.
        /// </summary>
        public static void UpdateRoomSettingsFromSharedGroup()
        {
            if (_instance)
            {
                _instance.StartCoroutine(UpdateRoomSettingsFromSharedGroupSequence());
            }
        }
        
        private static IEnumerator UpdateRoomSettingsFromSharedGroupSequence()
        {
            PlayfabGetMultipleSharedGroupDataTask getRoomSettingsTask = new PlayfabGetMultipleSharedGroupDataTask();
            yield return getRoomSettingsTask.GetSharedGroupData(VoiceChatRoomData.PlayfabSharedGroupID, new string[]
            {
                "ExchangeSpeakTime",
                "RoundsSetting",
                "ExchangeTheme",
                "NoComments",
                "Rules",
                "LightningRoundTheme",
                "RoomCapacity",
                "NameOfSupportGroup",
                "ImageURL",
                "TimeLimit",
                "RoomType"
            });
            // A partial result is accepted, so missing keys fall back to the defaults assigned
            // below.
            if(getRoomSettingsTask.Result == PlayfabGetMultipleSharedGroupDataTask.Results.AllDataRetrievedSuccessfully ||
               getRoomSettingsTask.Result == PlayfabGetMultipleSharedGroupDataTask.Results.NotAllDataRetrieved) 
            {
                // The default is set first; a present but unparseable "RoomType" makes
                // int.TryParse write 0 into the field instead of keeping the default.
                VoiceChatRoomData.Settings.Type = (int)RoomType.MeetingRoomSmall;
                string roomType;
                if (getRoomSettingsTask.KeyValues.TryGetValue("RoomType", out roomType) )
                {
                    int.TryParse(roomType, out VoiceChatRoomData.Settings.Type);
                }

                string exchangeSpeakTimeStr;
                if (getRoomSettingsTask.KeyValues.TryGetValue("ExchangeSpeakTime", out exchangeSpeakTimeStr) )
                {
                    // Minutes, turned into seconds in Update; a missing key keeps the earlier
                    // value and an unparseable one writes 0.
                    float.TryParse(exchangeSpeakTimeStr, out VoiceChatRoomData.Settings.ExchangeSpeakTime);  
                }

                //one character per round:
                //1st: '1' = lightning round active
                //2nd: '2' = exchange round is freeflow
                //3rd: '1' = finishing round active

                string roundSetting = "111"; // default value.
                // TryGetValue assigns its out argument even on a miss, so the default is set again
                // afterwards. "121" gives lightning active, exchange freeflow and finishing
                // active; "111" gives the same rounds without freeflow.
                if (!getRoomSettingsTask.KeyValues.TryGetValue("RoundsSetting", out roundSetting))
					roundSetting = "111";
	
                VoiceChatRoomData.Settings.LighningRoundIsActive = roundSetting[0] == '1';
                VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow = roundSetting[1] == '2';
                VoiceChatRoomData.Settings.FinishingRoundIsActive = roundSetting[2] == '1';
                
                // These out fields are assigned even when the key is missing, so a missing key
                // replaces any earlier value.
                getRoomSettingsTask.KeyValues.TryGetValue("ExchangeTheme", out VoiceChatRoomData.Settings.ExchangeTheme);

                // Only the exact string "1" turns the flag on.
                VoiceChatRoomData.Settings.NoComments = false;
                string noComments;
                if (getRoomSettingsTask.KeyValues.TryGetValue("NoComments", out noComments))
                {
                    VoiceChatRoomData.Settings.NoComments = (noComments == "1");
                }

                getRoomSettingsTask.KeyValues.TryGetValue("Rules", out VoiceChatRoomData.Settings.Rules);

                getRoomSettingsTask.KeyValues.TryGetValue("LightningRoundTheme", out VoiceChatRoomData.Settings.LightningRoundTheme);

                getRoomSettingsTask.KeyValues.TryGetValue("NameOfSupportGroup", out VoiceChatRoomData.Settings.GroupName);

                getRoomSettingsTask.KeyValues.TryGetValue("ImageURL", out VoiceChatRoomData.Settings.ImageURL);

                // TimeLimit is in seconds and defaults to 3600; a present but unparseable value
                // writes 0.
                VoiceChatRoomData.Settings.TotalMeetingDuration = 60 * 60;  // 60 minutes for the total.
                string timeLimit;
                if (getRoomSettingsTask.KeyValues.TryGetValue("TimeLimit", out timeLimit))
                {
                    int.TryParse(timeLimit, out VoiceChatRoomData.Settings.TotalMeetingDuration);
                }

                // Pre-meeting and post-meeting time are subtracted, so TotalMeetingDuration is the
                // span after StartTime that Update allows before forcing the finished phase.
                VoiceChatRoomData.Settings.TotalMeetingDuration -= VoiceChatConstants.PreMeetingTime;
                VoiceChatRoomData.Settings.TotalMeetingDuration -= VoiceChatConstants.PostMeetingTime;

                OnRoomSettingsUpdated?.Invoke(VoiceChatRoomData.Settings);
            }
            else
            {
                Debug.LogError("Tried to update the RoomSettings from SharedGroupData, but encountered an error.");
            }
        }
        
        /// <summary>
        /// Derives from the current room state whether the local microphone should be off; only the
        /// current player while Talking, or the two feedback parties in the exchange round, may
        /// speak.
        /// </summary>
        private static bool ShouldPlayerBeMuted()
        {
            bool amICurrentPlayer = VoiceChatRoomData.CurrentRoomState.CurrentPlayer == VoiceChatRoomData.LocalPlayerPlayfabID;
            switch (VoiceChatRoomData.CurrentRoomState.Phase)
            {
                case RoomPhase.PreLightningRound:
                case RoomPhase.PreExchangeRound:
                case RoomPhase.PreFinishingRound:
                return true;
                case RoomPhase.LightningRound:
                case RoomPhase.FinishingRound:
                // In lightning and finishing rounds the local player is unmuted only when they are
                // the current player and Talking.
                return !amICurrentPlayer || !(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking);
                case RoomPhase.ExchangeRound:
                    // Freeflow unmutes everyone; while feedback is received, the current player
                    // and the feedback giver speak and all others are muted.
                    if (VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow) return false;
                    if (VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback)
                    {
                        if (amICurrentPlayer) return false;
                        return !(VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer == VoiceChatRoomData.LocalPlayerPlayfabID);
                    }
                    else
                    {
                        return !amICurrentPlayer || !(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking);
                    }
                case RoomPhase.PreMeeting:
                case RoomPhase.MeetingFinished:
                    return true;
                // Any phase not listed mutes the player.
                default: return true;
            }
        }
        
        /// <summary>
        /// Puts the state into the set list when the condition holds and into the unset list
        /// otherwise; both lists are the static ones SetRoomState clears.
        /// </summary>
        private static void addConditionedState(bool condition, VoiceChatStates state)
        {
            if (condition)
            {
                toSetStates.Add(state);
            }
            else
            {
                toUnSetStates.Add(state);
            }
        }
        
        /// <summary>
        /// Sets the state only when the current phase matches, so at most one phase state is set
        /// per call.
        /// </summary>
        private static void addRoomPhaseState(RoomPhase roomPhase, VoiceChatStates state)
        {
            if (VoiceChatRoomData.CurrentRoomState.Phase == roomPhase)
            {
                toSetStates.Add(state);
            }
            else
            {
                toUnSetStates.Add(state);
            }
        }

        /// <summary>
        /// Reused buffers; SetRoomState clears them before filling, and they belong to that call
        /// only.
        /// </summary>
        private static List<VoiceChatStates> toSetStates = new List<VoiceChatStates>();
        private static List<VoiceChatStates> toUnSetStates = new List<VoiceChatStates>();
        /// <summary>
        /// Replaces the whole room state from JSON, adjusts the microphone, mirrors the phase and
        /// player state into state machine flags and raises OnRoomStateUpdated.
        /// </summary>
        public static void SetRoomState(string roomStateJson)
        {
            // The mute rule is compared before and after, and Muted is written only when the rule
            // changes; a manual mute such as the one in PassMike stays unless the rule flips, e.g.
            // Talking to FeedbackWaiting for the current player.
            bool oldMute = ShouldPlayerBeMuted();
            
            VoiceChatRoomData.CurrentRoomState = JsonUtility.FromJson<RoomState>(roomStateJson);
            bool newMute = ShouldPlayerBeMuted();
            
            if (oldMute != newMute) VivoxVoiceManager.Instance.Muted = newMute;
            
            // All seven player flags and all eight phase flags go into exactly one of the two
            // lists, so each call rewrites every one of them.
            toSetStates.Clear();
            toUnSetStates.Clear();

            //update states
            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentPlayer == VoiceChatRoomData.LocalPlayerPlayfabID, VoiceChatStates.MyTurn);
            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentFeedbackPlayer == VoiceChatRoomData.LocalPlayerPlayfabID, VoiceChatStates.IAmFeedBackGiver);

            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.PreTalk, VoiceChatStates.PreTalk);
            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.Talking, VoiceChatStates.Talking);
            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackWaiting, VoiceChatStates.WaitingForFeedback);
            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.FeedbackAllowDisallow, VoiceChatStates.AcceptDeclineFeedback);
            addConditionedState(VoiceChatRoomData.CurrentRoomState.CurrentPlayerState == RoomPlayerState.ReceivingFeedback, VoiceChatStates.ReceivingFeedback);
            
            addRoomPhaseState(RoomPhase.PreMeeting, VoiceChatStates.PreMeeting);
            addRoomPhaseState(RoomPhase.PreLightningRound, VoiceChatStates.PreLightning);
            addRoomPhaseState(RoomPhase.LightningRound, VoiceChatStates.Lightning);
            addRoomPhaseState(RoomPhase.PreExchangeRound, VoiceChatStates.PreExchange);
            addRoomPhaseState(RoomPhase.ExchangeRound, VoiceChatStates.Exchange);
            addRoomPhaseState(RoomPhase.PreFinishingRound, VoiceChatStates.PreFinishing);
            addRoomPhaseState(RoomPhase.FinishingRound, VoiceChatStates.Finishing);
            addRoomPhaseState(RoomPhase.MeetingFinished, VoiceChatStates.MeetingOver);

            // An empty list is passed as null.
            MultiStateMachine<VoiceChatStates>.SetUnsetStates(toSetStates.Count > 0 ? toSetStates.ToArray() : null, toUnSetStates.Count > 0 ? toUnSetStates.ToArray() : null);
            OnRoomStateUpdated?.Invoke(VoiceChatRoomData.CurrentRoomState);
        }
        
        /// <summary>
        /// Applies the state here first because this client skips its own "1" message; receivers
        /// fetch the state from the shared group rather than reading the JSON.
        /// </summary>
        public static void SetRoomStateAndSendToOtherPlayers(string newRoomState)
        {
            SetRoomState(newRoomState);
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage("1"+newRoomState, vivox.TransmittingSession.Channel);
        }
        
        /// <summary>
        /// Leaves both login states and opens room selection.
        /// </summary>
        private void LoginSuccessful()
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Login);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.LoginSuccessful);
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.RoomSelection);
        }
        
        /// <summary>
        /// Switches to InsideRoom, then starts three independent fetches whose completion order is
        /// not fixed.
        /// </summary>
        private void JoinedRoomSuccessful()
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.RoomSelection);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoinRoomSucessful);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Mainmenu);
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.InsideRoom);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Introduction);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.IntroductionComplete);
            UpdateRoomStateFromSharedGroup();
            UpdatePlayerListFromSharedGroup();
            UpdateRoomSettingsFromSharedGroup();

            // The PlayerPrefs key is "LookDefinition" plus the "debugprofile" argument, so
            // separate debug profiles keep separate looks.
            string debugArgProfile = HelperFunctions.GetArg("debugprofile");
            if(PlayerPrefs.HasKey("LookDefinition" + debugArgProfile))
            {
                Debug.Log("Found LookDefinition in playerprefs! calling SetCharacterLook...");
                SetCharacterLook(PlayerPrefs.GetString("LookDefinition" + debugArgProfile));
            }

            // Stops any loop from an earlier join before starting a new one.
            if (_playerTimeOutCheckCoroutine != null) StopCoroutine(_playerTimeOutCheckCoroutine);
            _playerTimeOutCheckCoroutine = StartCoroutine(CheckForPlayerTimeouts());
        }

        /// <summary>
        /// Every 5 seconds: leaves the room on a Vivox logout, sends or checks alive messages, and
        /// removes members who stay absent from the Vivox participants across two checks.
        /// </summary>
        private IEnumerator CheckForPlayerTimeouts()
        {
            //give the member list some time to initialize if this is the first
            //player in the room
            while (VoiceChatRoomData.MemberList.Count == 0) yield return null;
            // The alive timer only starts once the member list has entries, so the first player is
            // not timed out while the list loads.
            _lastAliveMessageTime = Time.time;

            List<string> playersMarkedForTimeout = new List<string>();
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            while (true)
            {
                if (vivox.LoginState == LoginState.LoggedOut)
                {
                    Debug.LogError("Detected a vivox disconnect, going back to the main menu.");
                    ResetMainMenuScene(new[] { VoiceChatStates.DisconnectedUnknownError });
                    yield break;
                }

                // The first player sends "7"; any other client that heard no alive message for
                // more than 21 seconds removes the member at index 0.
                if (VoiceChatRoomData.AmIFirstPlayer())
                {
                    vivox.SendTextMessage("7", vivox.TransmittingSession.Channel);
                }
                else if (Time.time > _lastAliveMessageTime + 21f)
                {
                    //if the first player in the list hasn't sent an alive message in 20 seconds, we
                    //will have to kick them out...
                    Debug.Log("The first player in the list hasn't sent its alive message for more than 20 seconds. They will be removed...");
                    PlayerLeft(VoiceChatRoomData.MemberList[0].PlayfabID);
                }

                // Members absent from the participants are marked, and after the 5 second wait
                // only those still absent and still in the member list are removed. The local
                // player is checked too; if it is missing, PlayerLeft resets to the main menu.
                playersMarkedForTimeout.Clear();
                for (int i = 0; i < VoiceChatRoomData.MemberList.Count; i++)
                {
                    PlayerData playerData = VoiceChatRoomData.MemberList[i];
                    bool inAudio = false;
                    foreach (var participant in vivox.TransmittingSession.Participants)
                    {
                        if (playerData.PlayfabID == participant.Account.Name)
                        {
                            inAudio = true;
                            break;
                        }
                    }

                    if (!inAudio)
                    {
                        playersMarkedForTimeout.Add(playerData.PlayfabID);
                    }
                }

                yield return new WaitForSeconds(5f);
                
                for (int i = 0; i < playersMarkedForTimeout.Count; i++)
                {
                    bool inAudio = false;
                    foreach (var participant in vivox.TransmittingSession.Participants)
                    {
                        if (playersMarkedForTimeout[i] == participant.Account.Name)
                        {
                            inAudio = true;
                            break;
                        }
                    }

                    if (!inAudio)
                    {
                        //if the player is still not in audio, check the memberlist
                        //again. We have to get the actual playerdata again, because it could have been modified in the meantime.
                        bool stillInMemberList = false;
                        for (int j = 0; j < VoiceChatRoomData.MemberList.Count; j++)
                        {
                            // The member list is read again because it may have changed during the
                            // wait.
                            if (VoiceChatRoomData.MemberList[j].PlayfabID == playersMarkedForTimeout[i])
                            {
                                stillInMemberList = true;
                                break;
                            }
                        }

                        if (stillInMemberList)
                        {
                            Debug.Log($"Player in MemberList ({playersMarkedForTimeout[i]}) is not in vivox chat anymore, we have to remove them.");
                            PlayerLeft(playersMarkedForTimeout[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mutes immediately, even when a pass or accept request is already running and the call
        /// returns without starting another.
        /// </summary>
        public static void PassMike()
        {
            if (_instance == null) return;
            //mute the user immediately so that its not confusing when the user keeps 
            //talking after he gave the microphone away
            VivoxVoiceManager.Instance.Muted = true;

            if(_instance._passMikeTask != null || _instance._acceptMikeTask != null) return;
            _instance.StartCoroutine(_instance.PassMikeCoroutine());
        }

        /// <summary>
        /// Both Success and ProceededToFeedback return a new room state, which is applied and
        /// broadcast; any other result leaves the state unchanged.
        /// </summary>
        private IEnumerator PassMikeCoroutine()
        {
            _passMikeTask = new PassMikeTask();
            yield return _passMikeTask.PassMike();

            if (_passMikeTask.Result == PassMikeTask.PassMikeResults.Success ||
                _passMikeTask.Result == PassMikeTask.PassMikeResults.ProceededToFeedback)
            {
                SetRoomStateAndSendToOtherPlayers(_passMikeTask.NewRoomState);
            }

            _passMikeTask = null;
        }

        public static void AcceptMike()
        {
            if (_instance == null) return;
            if (_instance._passMikeTask != null || _instance._acceptMikeTask != null) return;
            _instance.StartCoroutine(_instance.AcceptMikeCoroutine());
        }
        
        /// <summary>
        /// The microphone is switched on after the new state is applied, only on success.
        /// </summary>
        private IEnumerator AcceptMikeCoroutine()
        {
            _acceptMikeTask = new AcceptMikeTask();
            yield return _acceptMikeTask.AcceptMike();
            if (_acceptMikeTask.Result == AcceptMikeTask.AcceptMikeResults.Success)
            {
                SetRoomStateAndSendToOtherPlayers(_acceptMikeTask.NewRoomState);
                VivoxVoiceManager.Instance.Muted = false;
            }

            _acceptMikeTask = null;
        }

        /// <summary>
        /// Asks the server to let this player give feedback; blocked while any feedback request
        /// runs.
        /// </summary>
        public static void WantToGiveFeedback()
        {
            if (_instance == null) return;
            if (_instance._feedbackTask != null) return;
            _instance.StartCoroutine(_instance.WantToGiveFeedbackCoroutine());
        }
        
        private IEnumerator WantToGiveFeedbackCoroutine()
        {
            _feedbackTask = new GenericRoomCloudfunctionTask();
            yield return _feedbackTask.ExecuteCloudfunction("wantToGiveFeedback");
            if (_feedbackTask.Result == GenericRoomCloudfunctionTask.GenericCloudFunctionResults.Success)
            {
                SetRoomStateAndSendToOtherPlayers(_feedbackTask.NewRoomState);
            }

            _feedbackTask = null;
        }

        /// <summary>
        /// Sends the room ID and an allow string derived from accept, under the same guard as the
        /// other feedback calls.
        /// </summary>
        public static void AcceptDeclineFeedback(bool accept)
        {
            if (_instance == null) return;
            if (_instance._feedbackTask != null) return;
            _instance.StartCoroutine(_instance.AcceptDeclineFeedbackCoroutine(accept));
        }
        
        private IEnumerator AcceptDeclineFeedbackCoroutine(bool accept)
        {
            _feedbackTask = new GenericRoomCloudfunctionTask();
            yield return _feedbackTask.ExecuteCloudfunction("allowDisallowFeedback", new {roomID = VoiceChatRoomData.PlayfabSharedGroupID, allow=accept?"0":"1" });
            
            if (_feedbackTask.Result == GenericRoomCloudfunctionTask.GenericCloudFunctionResults.Success)
            {
                SetRoomStateAndSendToOtherPlayers(_feedbackTask.NewRoomState);
            }

            _feedbackTask = null;
        }

        /// <summary>
        /// Also called by Update once the current player's feedback receiving time runs out.
        /// </summary>
        public static void EndFeedback()
        {
            if (_instance == null) return;
            if (_instance._feedbackTask != null) return;
            _instance.StartCoroutine(_instance.EndFeedbackCoroutine());
        }
        
        private IEnumerator EndFeedbackCoroutine()
        {
            _feedbackTask = new GenericRoomCloudfunctionTask();
            yield return _feedbackTask.ExecuteCloudfunction("endFeedback");
            if (_feedbackTask.Result == GenericRoomCloudfunctionTask.GenericCloudFunctionResults.Success)
            {
                SetRoomStateAndSendToOtherPlayers(_feedbackTask.NewRoomState);
            }

            _feedbackTask = null;
        }

        /// <summary>
        /// Called by Update when an exchange round in PreTalk times out, when freeflow time runs
        /// out, or by SetPlayerReadyList once everyone is ready.
        /// </summary>
        public static void AdvanceFromExchangePhase()
        {
            if (_instance == null) return;
            if (_instance._advanceFromExchangePhaseTask != null) return;
            _instance.StartCoroutine(_instance.AdvanceFromExchangePhaseCoroutine());
        }

        private IEnumerator AdvanceFromExchangePhaseCoroutine()
        {
            _advanceFromExchangePhaseTask = new GenericRoomCloudfunctionTask();
            yield return _advanceFromExchangePhaseTask.ExecuteCloudfunction("progressFromOpenExchangePhase");
            
            if (_advanceFromExchangePhaseTask.Result == GenericRoomCloudfunctionTask.GenericCloudFunctionResults.Success)
            {
                SetRoomStateAndSendToOtherPlayers(_advanceFromExchangePhaseTask.NewRoomState);
            }

            _advanceFromExchangePhaseTask = null;
        }
        
        /// <summary>
        /// Called by Update when the whole meeting time is over; the task field keeps repeated
        /// frames from sending again.
        /// </summary>
        public static void ProgressDirectlyToMeetingFinishedPhase()
        {
            if (_instance == null) return;
            if (_instance._progressDirectlyToMeetingFinishedTask != null) return;
            _instance.StartCoroutine(_instance.ProgressDirectlyToMeetingFinishedPhaseCoroutine());
        }

        private IEnumerator ProgressDirectlyToMeetingFinishedPhaseCoroutine()
        {
            _progressDirectlyToMeetingFinishedTask = new GenericRoomCloudfunctionTask();
            yield return _progressDirectlyToMeetingFinishedTask.ExecuteCloudfunction("progressDirectlyToMeetingFinishedPhase");
            
            if (_progressDirectlyToMeetingFinishedTask.Result == GenericRoomCloudfunctionTask.GenericCloudFunctionResults.Success)
            {
                SetRoomStateAndSendToOtherPlayers(_progressDirectlyToMeetingFinishedTask.NewRoomState);
            }

            _progressDirectlyToMeetingFinishedTask = null;
        }
        
        /// <summary>
        /// A request made while a fetch runs is recorded and served by one more pass of the running
        /// coroutine.
        /// </summary>
        public static void UpdatePlayerListFromSharedGroup()
        {
            if (_instance == null) return;
            if (_instance._getMemberListTask != null)
            {
                _instance._repeatUpdatePlayerListTask = true;
                return;
            }
            _instance.StartCoroutine(_instance.UpdatePlayerListCoroutine());
        }

        /// <summary>
        /// Buffer reused across passes to rebuild the member list.
        /// </summary>
        List<PlayerData> _tempMemberList = new List<PlayerData>();
        private IEnumerator UpdatePlayerListCoroutine()
        {
            do
            {
                // Cleared before the fetch, so requests that arrive during it cause another pass.
                _repeatUpdatePlayerListTask = false;
                _getMemberListTask = new GetMemberListTask();
                yield return _getMemberListTask.GetMemberList();
                if (_getMemberListTask.Result == GetMemberListTask.Results.DataRetrievedSuccessfully)
                {
                    // Rebuilds the list in server order, reusing existing entries so looks and
                    // ready flags survive; local [A, B] with server [B, C] becomes [B, new C], and
                    // A is dropped.
                    _tempMemberList.Clear();
                    for (int i = 0; i < _getMemberListTask.MemberList.Length; i++)
                    {
                        bool alreadyExists = false;
                        for (int j = 0; j < VoiceChatRoomData.MemberList.Count; j++)
                        {
                            if (VoiceChatRoomData.MemberList[j].PlayfabID == _getMemberListTask.MemberList[i])
                            {
                                _tempMemberList.Add(VoiceChatRoomData.MemberList[j]);
                                alreadyExists = true;
                                break;
                            }
                        }

                        if (!alreadyExists)
                        {
                            _tempMemberList.Add(new PlayerData() { PlayfabID = _getMemberListTask.MemberList[i] });
                        }
                    }

                    VoiceChatRoomData.MemberList.Clear();
                    VoiceChatRoomData.MemberList.AddRange(_tempMemberList);

                    // Copies display names from Vivox accounts; an in-audio participant with no
                    // member entry means the list is not complete yet.
                    bool allRelativeMembersKnowTheirVivoxName = true;
                    //get the display names from the vivox accounts if we have a vivox participant for the playerdata.
                    foreach (var participant in VivoxVoiceManager.Instance.TransmittingSession.Participants)
                    {
                        //This participant might be part of the room already (aka we have a playerdata with the same ID)
                        bool participantIsInMemberList = false;
                        for (int i = 0; i < VoiceChatRoomData.MemberList.Count; i++)
                        {
                            //If so, we need to set the display name
                            //HACK: We do that by casting the List element to PlayerData and back again, because c# can't set a struct member's value outside of the struct...
                            PlayerData memberListPlayerData = VoiceChatRoomData.MemberList[i];
                            if (memberListPlayerData.PlayfabID == participant.Account.Name)
                            {
                                memberListPlayerData.DisplayName = participant.Account.DisplayName;
                                // PlayerData is a struct, so the changed copy must be written back
                                // into the list.
                                VoiceChatRoomData.MemberList[i] = memberListPlayerData;
                                participantIsInMemberList = true;
                                break;
                            }
                        }

                        //Or this participant is no player and indicates that another player is still not disconnected...
                        //if thats the case, we wait and try again next frame!
                        if (!participantIsInMemberList)
                        {
                            //Special check: Sometimes its the case that an invalid vivox participant is created,
                            //by a player that doesn't actually exist. (we don't know why only) In that case InAudio will be false;
                            //therefore:
                            if (participant.InAudio)
                            {
                                allRelativeMembersKnowTheirVivoxName = false;
                            }
                        }
                    }

                    OnPlayerListUpdated?.Invoke(VoiceChatRoomData.MemberList);

                    // Waits a second and loops again until every in-audio participant has a member
                    // entry.
                    if (!allRelativeMembersKnowTheirVivoxName)
                    {
                        _repeatUpdatePlayerListTask = true;
                        yield return new WaitForSeconds(1f);
                    }
                }

                // On a failed fetch the loop ends unless a new request set the repeat flag.
                _getMemberListTask = null;
            } while (_repeatUpdatePlayerListTask);
        }

        /// <summary>
        /// Has no in-flight guard, so each call sends its own request.
        /// </summary>
        public static void SetPlayerReady(bool ready)
        {
            if (_instance == null) return;
            _instance.StartCoroutine(_instance.SetPlayerReadyCoroutine(ready));
        }

        private IEnumerator SetPlayerReadyCoroutine(bool ready)
        {
            PlayerReadyTask playerReadyTask = new PlayerReadyTask();
            yield return playerReadyTask.PlayerReady(ready);

            if (playerReadyTask.Result != PlayerReadyTask.PlayerReadyResults.Success)
            {
                Debug.LogError("Player Ready function didn't work!");
                yield break;
            }
            
            // Applies the server's ready list locally, then broadcasts it as "6" for other
            // clients.
            SetPlayerReadyList(playerReadyTask.ReadyPlayersStr);
            
            VivoxVoiceManager vivox = VivoxVoiceManager.Instance;
            vivox.SendTextMessage("6" + playerReadyTask.ReadyPlayersStr, vivox.TransmittingSession.Channel);
        }

        private List<string> _tempPlayerList = new List<string>();
        /// <summary>
        /// Collects every quoted substring as an ID: for ["ab","cd"] the quotes at 1 and 4 give
        /// "ab", those at 6 and 9 give "cd", and the next search finds none. An unmatched quote
        /// logs an error and keeps the IDs found so far.
        /// </summary>
        private void SetPlayerReadyList(string playerReadyList)
        {
            Debug.Log("SetPlayerReadyList(" + playerReadyList + ")");
            _tempPlayerList.Clear();
            int lastIndexOfQuotes = playerReadyList.IndexOf('"');
            while (lastIndexOfQuotes >= 0)
            {
                int nextQuotesIndex = playerReadyList.IndexOf('"', lastIndexOfQuotes + 1);
                if (nextQuotesIndex < 0)
                {
                    Debug.LogError("unexpected format in string array: " + playerReadyList);
                    break;
                }

                string playfabId = playerReadyList.Substring(lastIndexOfQuotes + 1, nextQuotesIndex - lastIndexOfQuotes - 1);
                _tempPlayerList.Add(playfabId);
                lastIndexOfQuotes = playerReadyList.IndexOf('"', nextQuotesIndex + 1);
            }


            // With an empty member list allPlayersReady stays true.
            bool allPlayersReady = true;
            bool changed = false;
            for (int i = 0; i < VoiceChatRoomData.MemberList.Count; i++)
            {
                PlayerData member = VoiceChatRoomData.MemberList[i];
                bool isReady = _tempPlayerList.Contains(member.PlayfabID);
                if (member.ReadyFlag != isReady)
                {
                    member.ReadyFlag = isReady;
                    VoiceChatRoomData.MemberList[i] = member;
                    changed = true;
                    Debug.Log(member.DisplayName + " is "+(isReady?"":"not ")+"ready now");
                }

                if (!isReady)
                {
                    allPlayersReady = false;
                }
            }
            
            // The list event is raised only when at least one ready flag changed.
            if(changed) OnPlayerListUpdated?.Invoke(VoiceChatRoomData.MemberList);
            


            // In a freeflow exchange the first player ends the round early once all members are
            // ready.
            if (VoiceChatRoomData.AmIFirstPlayer() &&
                allPlayersReady &&
                VoiceChatRoomData.CurrentRoomState.Phase == RoomPhase.ExchangeRound &&
                VoiceChatRoomData.Settings.ExchangeRoundIsFreeflow
                )
            {
                AdvanceFromExchangePhase();
            }
        }
        
        /// <summary>
        /// Runs when the Quit state is set.
        /// </summary>
        private void Quit()
        {
            Application.Quit();
        }
    }
}
