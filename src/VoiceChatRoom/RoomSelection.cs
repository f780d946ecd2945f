/*
 * Drives the invite-code screen and the whole sequence of joining a voice chat room. Start
 * registers the screen's show, hide, lock, unlock and loading views with
 * MultiStateMachine<VoiceChatStates>, so the screen follows state changes. Pressing Enter starts
 * EnterRoomSequence. It runs EnterRoomTask, stores the returned room state and settings, and sets
 * Introduction, then waits for IntroductionComplete. Next it joins the Vivox channel named by the
 * invite code, loads the meeting scene additively and registers the player in the PlayFab shared
 * group. Failures clear JoiningRoom, show a localized message and release _enterRoomCoroutine;
 * those after the channel join also disconnect Vivox, and those after the scene load unload it.
 */
using System;
using System.Collections;
using CALMENO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utilities.Localization;

namespace VoiceChatRoom {

public class RoomSelection : MonoBehaviour
{
    /// <summary>
    /// Indexed by the RoomType that EnterRoomTask returns. Index 0 holds an empty string and is
    /// rejected, so valid types run from 1 to 8; for example, RoomType 3 loads the small forest
    /// room.
    /// </summary>
    private static readonly string[] RoomTypeToScene =
        { "",
        "Assembly_Meetingroom_KISS_Small",
        "Assembly_Meetingroom_KISS_Large",
        "Assembly_Meetingroom_Forest_Small",
        "Assembly_Meetingroom_Forest_Large",
        "Assembly_Meetingroom_Beach_Small",
        "Assembly_Meetingroom_Beach_Large",
        "Assembly_Meetingroom_Cabin_Small",
        "Assembly_Meetingroom_Cabin_Large"
        };

    public TMP_InputField InviteCodeInput;
    public Button EnterRoomButton;
    public Button BackButton;
    public Button PasteButton;
    public TextMeshProUGUI EnterRoomResultLabel;

    public GameObject Background;
    public GameObject ButtonArea;
    public GameObject EnterRoomResultArea;
    public GameObject ProgressArea;
    public GameObject HeaderArea;
    public GameObject InputArea;

    /// <summary>
    /// Non-null while EnterRoomSequence runs, and every exit path of the sequence resets it, which
    /// lets EnterRoomBtnClicked refuse a second concurrent start.
    /// </summary>
    Coroutine _enterRoomCoroutine;

    void Start()
    {
        // Hidden first so nothing shows before the state machine reports RoomSelection.
        Hide();
        // Passing this as owner lets OnDestroy remove every action registered here in one call.
        MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.RoomSelection },
            null, null, Show, Hide, this);

        // Registered for RoomSelection together with JoiningRoom: EnteringRoom locks the inputs
        // and EnterRoomAvailable unlocks them.
        MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.RoomSelection, VoiceChatStates.JoiningRoom },
             null, null, EnteringRoom, EnterRoomAvailable, this);
        // Once the introduction completes, the screen switches to its progress view.
        MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.IntroductionComplete },
            null, null, LoadingInProgress, null, this);
    }

    void OnDestroy()
    {
        // Removing the actions keeps later state changes from calling into this destroyed
        // component.
        MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
    }

    void Hide()
    {
        // Show adds these listeners and Hide removes them, so repeated show and hide cycles do not
        // stack duplicate click handlers.
        EnterRoomButton.onClick.RemoveListener(EnterRoomBtnClicked);
        BackButton.onClick.RemoveListener(BackBtnClicked);
        PasteButton.onClick.RemoveListener(PasteBtnClicked);
        gameObject.SetActive(false);
        EnterRoomResultArea.SetActive(false);
        ProgressArea.SetActive(false);
    }

    void Show()
    {
        gameObject.SetActive(true);
        EnterRoomResultArea.SetActive(false);
        ProgressArea.SetActive(false);
        ButtonArea.SetActive(true);
        HeaderArea.SetActive(true);
        InputArea.SetActive(true);
        Background.SetActive(true);
        EnterRoomButton.onClick.AddListener(EnterRoomBtnClicked);
        BackButton.onClick.AddListener(BackBtnClicked);
        PasteButton.onClick.AddListener(PasteBtnClicked);
    }

    void Update()
    {
        // A right mouse click pastes while the screen is active.
        if (gameObject.activeSelf && Input.GetMouseButtonDown(1))
        {
            PasteBtnClicked();
        }
    }

    void PasteBtnClicked()
    {
        EnterRoomResultArea.SetActive(false);
        if (!string.IsNullOrEmpty(GUIUtility.systemCopyBuffer))
        {
            // Invite codes are cut to six characters. A clipboard of "ABC123XYZ" fills the field
            // with "ABC123", while shorter text is copied whole.
            if (GUIUtility.systemCopyBuffer.Length > 6)
            {
                InviteCodeInput.text = GUIUtility.systemCopyBuffer.Substring(0, 6);
            }
            else
            {
                InviteCodeInput.text = GUIUtility.systemCopyBuffer;
            }

        }
    }

    void EnterRoomBtnClicked()
    {
        EnterRoomResultArea.SetActive(false);
        if (_enterRoomCoroutine != null)
        {
            Debug.LogError("Enter Room button clicked, but another entering coroutine is still in progress??");
            return;
        }
        _enterRoomCoroutine = StartCoroutine(EnterRoomSequence());
    }

    void BackBtnClicked()
    {
        EnterRoomResultArea.SetActive(false);
        if (_enterRoomCoroutine != null)
        {
            // Stopping ends the sequence wherever it is waiting and skips its own cleanup, so the
            // field is reset here.
            StopCoroutine(_enterRoomCoroutine);
            _enterRoomCoroutine = null;
        }
        MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.RoomSelection);
    }

    IEnumerator EnterRoomSequence()
    {
        // JoiningRoom stays set while the sequence runs, and every exit path below clears it.
        MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.JoiningRoom);

        var enterRoomTask = new EnterRoomTask();
        // The code is upper-cased so lower-case input still matches, and the same upper-cased text
        // later names the Vivox channel.
        yield return enterRoomTask.TriggerEnterRoom(InviteCodeInput.text.ToUpperInvariant());

        // Each known refusal gets its own message, and any other non-Success result falls through
        // to the generic error below.
        if (enterRoomTask.EnterRoomResult == EnterRoomTask.EnterRoomResults.InviteCodeInvalid)
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_InvalidCode"];
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }

        if (enterRoomTask.EnterRoomResult == EnterRoomTask.EnterRoomResults.MeetingAlreadyOver)
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_MeetingOver"];
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }

        if(enterRoomTask.EnterRoomResult == EnterRoomTask.EnterRoomResults.TooEarly)
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            // Example: StartsInSeconds = 90 gives (90 + 59) / 60 = 2 min, and 120 gives 2 min. The
            // minutes are rounded up, so the display never shows 0.
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_MeetingNotOpenYet"] + "\n" + Localizer.Instance["Hint_MeetingStartsIn"] + " " + ((enterRoomTask.StartsInSeconds + 59) / 60).ToString() + " min";
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }

        if (enterRoomTask.EnterRoomResult == EnterRoomTask.EnterRoomResults.NoSpaceLeft)
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_MeetingFull"];
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }

        if (enterRoomTask.EnterRoomResult != EnterRoomTask.EnterRoomResults.Success)
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_ErrorJoiningRoom"];
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }


        // Any exception while parsing the room state or copying rules and type is swallowed, so
        // the sequence continues with whatever was assigned before the throw.
        try
        {
            VoiceChatRoomData.CurrentRoomState = JsonUtility.FromJson<RoomState>(enterRoomTask.ReturnedRoomState);

            VoiceChatRoomData.Settings.Rules = enterRoomTask.ReturnedRules;
            VoiceChatRoomData.Settings.Type = enterRoomTask.RoomType;
        }
        catch
        {
        }

        MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Introduction);

        // Waits while the introduction is shown. It ends either with IntroductionComplete set or
        // with Introduction cleared without it, which counts as a cancel.
        while (MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.Introduction) &&
            !MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.IntroductionComplete))
        {
            yield return null;
        }

        if (!MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.IntroductionComplete))
        {
            Debug.Log("joining room canceled");
            // A cancel also clears RoomSelection, so the screen closes instead of showing an
            // error.
            MultiStateMachine<VoiceChatStates>.SetUnsetStates(null, new[] { VoiceChatStates.JoiningRoom, VoiceChatStates.RoomSelection });
            _enterRoomCoroutine = null;
            yield break;
        }

        Debug.Log("joining room continues");

        var joinChannelTask = new VivoxJoinChannelTask();
        // The channel is joined before the scene loads, so a voice failure here leaves no scene to
        // unload.
        yield return joinChannelTask.JoinChannel(InviteCodeInput.text.ToUpperInvariant());

        if (joinChannelTask.Result == VivoxJoinChannelTask.TaskResult.Success)
        {
            Debug.Log("Joined Vivox Channel!");
        }
        else
        {
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_ErrorJoiningVoiceChat"];
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }

        // RoomType must index a real scene name: with nine entries, 1 to 8 pass, while 0 or 9
        // fail. The channel is already joined, so it is disconnected.
        if (enterRoomTask.RoomType <= 0 || enterRoomTask.RoomType > (RoomTypeToScene.Length - 1))
        {
            Debug.LogError($"Got invalid RoomType ({enterRoomTask.RoomType}) from enterRoom cloudfunction!");
            VivoxVoiceManager.Instance.DisconnectAllChannels();
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_ErrorJoiningRoom"];
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            yield break;
        }

        // The additive load keeps the current scene loaded, and the loop polls until loading
        // finishes.
        var loadMeetingRoom = SceneManager.LoadSceneAsync(RoomTypeToScene[enterRoomTask.RoomType], LoadSceneMode.Additive);
        while (!loadMeetingRoom.isDone)
        {
            yield return null;
        }

        string groupId = VoiceChatRoomData.PlayfabSharedGroupID;
        if (String.IsNullOrEmpty(groupId))
        {
            VivoxVoiceManager.Instance.DisconnectAllChannels();
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_ErrorJoiningRoom"];
            EnterRoomResultArea.SetActive(true);
            Debug.LogError("PlayfabGroupID value was not set!");
            _enterRoomCoroutine = null;
            // Treats the scene at index 1, the one just added, as the meeting room, and unloads it
            // only when more than one scene is loaded.
            if (SceneManager.sceneCount > 1)
            {
                SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(1).buildIndex);
            }
            yield break;
        }

        var registerPlayerTask = new RegisterPlayerTask();
        yield return registerPlayerTask.RegisterPlayer(groupId);

        if (registerPlayerTask.Result != RegisterPlayerTask.RegisterPlayerInRoomResults.Success)
        {
            VivoxVoiceManager.Instance.DisconnectAllChannels();
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            // Registration can also report a full room and gets the same message as the earlier
            // NoSpaceLeft check.
            if (registerPlayerTask.Result == RegisterPlayerTask.RegisterPlayerInRoomResults.NoSpaceLeft)
            {
                EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_MeetingFull"];
            }
            else
            {
                EnterRoomResultLabel.text = Localizer.Instance["RoomEnterResult_ErrorJoiningRoom"];
            }
            EnterRoomResultArea.SetActive(true);
            _enterRoomCoroutine = null;
            if (SceneManager.sceneCount > 1)
            {
                SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(1).buildIndex);
            }
            yield break;
        }

        Debug.Log("RegisterPlayerInRoom success.");

        // JoiningRoom is cleared before JoinRoomSucessful is set.
        MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
        MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.JoinRoomSucessful);

        _enterRoomCoroutine = null;
      }

    /// <summary>
    /// Locks input during a join; the paste button stays interactable.
    /// </summary>
    void EnteringRoom()
    {
        InviteCodeInput.interactable = false;
        EnterRoomButton.interactable = false;
        BackButton.interactable = false;
        ProgressArea.SetActive(false);
        EnterRoomResultArea.SetActive(false);
    }

    void EnterRoomAvailable()
    {
        InviteCodeInput.interactable = true;
        EnterRoomButton.interactable = true;
        BackButton.interactable = true;
        ProgressArea.SetActive(false);
        EnterRoomResultArea.SetActive(false);
    }

    /// <summary>
    /// Hides every area except the progress view.
    /// </summary>
    void LoadingInProgress()
    {
        ProgressArea.SetActive(true);
        ButtonArea.SetActive(false);
        EnterRoomResultArea.SetActive(false);
        HeaderArea.SetActive(false);
        InputArea.SetActive(false);
        Background.SetActive(false);
    }
}

}
