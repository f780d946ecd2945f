using CALMENO;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using VivoxUnity;
using VoiceChatRoom;
using Xunit;

namespace Tests
{
    public class EntryTests
    {
        const string Join = "MainMenuEntry(Clone)[0]";

        static bool IsSet(VoiceChatStates state) => MultiStateMachine<VoiceChatStates>.IsStateSet(state);

        /// <summary>A saved profile, the program started and the Join entry clicked.</summary>
        public static void StartAndJoin(bool failLogin = false)
        {
            Fresh.Start("chattool");
            PlayerPrefs.SetString("Name", "Anna");
            PlayerPrefs.SetString("LookDefinition", "1,2,3,4,5,6,7,8,9,10,11,12,13,2,3,1,50,20");
            if (failLogin) PlayFabServerStandIn.FailNextLogin();
            Fresh.Run("wait 0.1", $"click {Join}", "wait 0.5");
        }

        /// <summary>Logged in, the invite code typed and entered, and the rules accepted: inside the room.</summary>
        public static void EnterRoom(string code = "KISS01")
        {
            StartAndJoin();
            // The code is typed in upper case here but in lower case elsewhere; both open the same
            // room, whose shared group is SG_KISS01.
            Fresh.Run($"type InviteCodeInput {code}", "click EnterButton", "wait 0.5", "click Popup/ButtonArea/AcceptButton", "wait 1");
        }

        static string Result() => Fresh.Run("show EnterRoomResultLabel");

        [Fact]
        public void LoginSignsInToPlayFabAndVivoxWithOneIdPerProfile()
        {
            // The login ID stored in prefs must map to the PlayFab ID in room data, and a restart
            // with kept prefs must reuse the same ID.
            StartAndJoin();
            Assert.True(IsSet(VoiceChatStates.RoomSelection));
            Assert.False(IsSet(VoiceChatStates.Login));
            Assert.Equal(LoginState.LoggedIn, VivoxVoiceManager.Instance.LoginState);
            var id = PlayerPrefs.GetString("PlayfabLoginID");
            Assert.Equal(PlayFabServerStandIn.PlayFabIdFor(id), VoiceChatRoomData.LocalPlayerPlayfabID);

            Fresh.Run("quit");
            Fresh.Start("chattool", keepPrefs: true);
            Fresh.Run("wait 0.1", $"click {Join}", "wait 0.5");
            Assert.Equal(id, PlayerPrefs.GetString("PlayfabLoginID"));
            Assert.Equal(PlayFabServerStandIn.PlayFabIdFor(id), VoiceChatRoomData.LocalPlayerPlayfabID);
        }

        [Fact]
        public void LoginWithoutANameIsDropped()
        {
            // No Name pref is set here, so Join is expected to fall back to the main menu without
            // entering either login state.
            Fresh.Start("chattool");
            Fresh.Run("wait 0.1", $"click {Join}", "wait 0.5");
            Assert.False(IsSet(VoiceChatStates.Login));
            Assert.False(IsSet(VoiceChatStates.LoginInProgress));
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
        }

        [Fact]
        public void FailedLoginOffersBackAndARetryThatSignsIn()
        {
            StartAndJoin(failLogin: true);
            Assert.True(IsSet(VoiceChatStates.LoginFailed));
            var shown = Fresh.Run("show Login");
            Assert.Contains("LoginResultLabel", shown);
            Assert.Contains("RetryButton: [button]", shown);

            Fresh.Run("click RetryButton", "wait 0.5");
            Assert.False(IsSet(VoiceChatStates.LoginFailed));
            Assert.True(IsSet(VoiceChatStates.RoomSelection));

            // A new StartAndJoin starts over from a fresh program, so the earlier successful retry
            // has no effect on the back-button check.
            StartAndJoin(failLogin: true);
            Fresh.Run("click Login/ButtonArea/BackButton");
            Assert.False(IsSet(VoiceChatStates.Login));
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
        }

        [Fact]
        public void InviteCodeIsPastedByButtonOrRightClick()
        {
            StartAndJoin();
            Fresh.Run("clipboard kiss01-and-more", "click PasteButton");
            // Only the first six characters of the clipboard, the length of a room code, are
            // expected to be pasted.
            Assert.Contains("[input \"kiss01\"]", Fresh.Run("show InviteCodeInput"));
            // Pressing and releasing mouse button 1 is the right-click that pastes into the input.
            Fresh.Run("clipboard abc", "press 1", "release 1");
            Assert.Contains("[input \"abc\"]", Fresh.Run("show InviteCodeInput"));
        }

        [Fact]
        public void EnterRoomResultsShowTheirLabels()
        {
            StartAndJoin();
            Fresh.Run("type InviteCodeInput nope00", "click EnterButton", "wait 0.3");
            Assert.Contains("Dieser Raumcode ist ungültig", Result());
            Fresh.Run("type InviteCodeInput ended1", "click EnterButton", "wait 0.3");
            Assert.Contains("Dieses Treffen ist schon vorbei", Result());
            Fresh.Run("type InviteCodeInput later1", "click EnterButton", "wait 0.3");
            // The pattern accepts 60 or 61 minutes, so the check holds however the remaining time
            // is rounded.
            Assert.Matches("beginnt in 6[01] min", Result());
            Fresh.Run("type InviteCodeInput full01", "click EnterButton", "wait 0.3");
            Assert.Contains("voll", Result());
            Assert.False(IsSet(VoiceChatStates.JoiningRoom));
            // None of these codes may load a room: the entry scene stays the only one.
            Assert.Equal(1, SceneManager.sceneCount);

            // Without the voice login the voice channel can't be joined after the rules.
            VivoxVoiceManager.Instance.Logout();
            Fresh.Run("type InviteCodeInput kiss01", "click EnterButton", "wait 0.3", "click Popup/ButtonArea/AcceptButton", "wait 0.5");
            Assert.Contains("Der Sprachchat konnte nicht gestartet werden", Result());
            Assert.Equal(1, SceneManager.sceneCount);
        }

        [Fact]
        public void DecliningTheRulesGoesBackToTheMenu()
        {
            StartAndJoin();
            // An empty code counts as invalid.
            Fresh.Run("click EnterButton", "wait 0.3");
            Assert.Contains("Dieser Raumcode ist ungültig", Result());
            Fresh.Run("type InviteCodeInput kiss01", "click EnterButton", "wait 0.5");
            Assert.True(IsSet(VoiceChatStates.Introduction));
            Assert.Contains("Gruppenregeln", Fresh.Run("show Popup"));
            Fresh.Run("click Popup/ButtonArea/DeclineButton", "wait 0.5");
            Assert.False(IsSet(VoiceChatStates.RoomSelection));
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
            // Declining must also clear the shared group ID chosen for the room.
            Assert.Null(VoiceChatRoomData.PlayfabSharedGroupID);
            Assert.Equal(1, SceneManager.sceneCount);
        }

        [Fact]
        public void AcceptingTheRulesJoinsVoiceLoadsTheRoomAndRegisters()
        {
            EnterRoom();
            Assert.True(IsSet(VoiceChatStates.InsideRoom));
            Assert.Equal("Assembly_Meetingroom_KISS_Small", SceneManager.GetSceneAt(1).name);
            Assert.Equal(ConnectionState.Connected, VivoxVoiceManager.Instance.TransmittingSession.ChannelState);
            Assert.Contains(VoiceChatRoomData.LocalPlayerPlayfabID, PlayFabServerStandIn.GetValue("SG_KISS01", "PlayerList"));
        }

        [Fact]
        public void BackDuringEntryLetsALaterEntrySucceed()
        {
            StartAndJoin();
            // Back is called while the entry started by EnterButton is still pending, before any
            // wait.
            Fresh.Run("type InviteCodeInput kiss01", "click EnterButton", "call RoomSelection RoomSelection.BackBtnClicked", "wait 0.5");
            Assert.False(IsSet(VoiceChatStates.RoomSelection));
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.JoiningRoom);
            // No code is typed for the second attempt; the Introduction it reaches depends on the
            // kiss01 typed before going back.
            Fresh.Run($"click {Join}", "wait 0.5", "click EnterButton", "wait 0.5");
            Assert.True(IsSet(VoiceChatStates.Introduction));
        }
    }
}
