/*
 * Tests of a voice chat meeting drive the local client through Fresh.Run, while the peers are
 * driven by host peer lines, by values written to the room's shared group through
 * PlayFabServerStandIn, and by messages injected into or recorded by VivoxStandIn. Meeting writes
 * the room group's settings (state, rounds, time limit, image) before joining by invite code, so
 * the room reads them on entry. ToLightningRound, ToExchangeRound and ToExchangeRoundTalking then
 * wait or act through the schedule in order. Checks read the state flags, the current room state,
 * the voice mute flag and printed scene output. Voice text messages begin with a one-digit kind
 * before their payload, as 4 followed by a look string.
 */
using System;
using System.IO;
using System.Linq;
using CALMENO;
using Host;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vivox;
using VoiceChatRoom;
using Xunit;

namespace Tests
{
    /// <summary>One meeting in the KISS01 room: the local player (first in the room) and the peers Bert (p1) and Carla (p2).</summary>
    public class MeetingTests
    {
        /// <summary>
        /// Path prefix of the meeting controls used in clicks.
        /// </summary>
        const string Controls = "VoiceChatControls/";
        const string BertLook = "2,2,2,2,2,2,2,2,2,2,2,2,2,2,2,0,45,10";

        /// <summary>
        /// The shared group ID of the joined room; it is null again after leaving.
        /// </summary>
        static string Group => VoiceChatRoomData.PlayfabSharedGroupID;
        /// <summary>
        /// Maps a peer handle such as p1 to its PlayFab ID.
        /// </summary>
        static string Id(string peer) => PlayFabServerStandIn.PlayFabIdFor(peer);
        static bool IsSet(VoiceChatStates state) => MultiStateMachine<VoiceChatStates>.IsStateSet(state);
        /// <summary>
        /// Read anew on each access, so it always reflects the latest room state.
        /// </summary>
        static RoomState State => VoiceChatRoomData.CurrentRoomState;

        /// <summary>A peer's own client calls a cloud function and tells the others what came of it (the host's peer call).</summary>
        static void Act(string peer, string function, string values = "") => Fresh.Run($"peer call {peer} {function} {values}", "wait 0.2");

        /// <summary>The meeting starts (by default) a second after entering; settings of the room group can be changed first.</summary>
        static void Meeting(string code = "KISS01", string rounds = null, int timeLimit = 3600, string imageURL = "", bool peers = true, uint startTime = 3)
        {
            EntryTests.StartAndJoin();
            // Settings are written before entering, so the room reads them on join; a startTime
            // such as 60 keeps the room in PreMeeting for the emotion and walking tests.
            var group = PlayFabServerStandIn.GroupOfInviteCode(code);
            PlayFabServerStandIn.SetValue(group, "CurrentRoomState", JsonUtility.ToJson(new RoomState { Phase = RoomPhase.PreMeeting, StartTime = startTime }));
            if (rounds != null) PlayFabServerStandIn.SetValue(group, "RoundsSetting", rounds);
            PlayFabServerStandIn.SetValue(group, "TimeLimit", timeLimit.ToString());
            PlayFabServerStandIn.SetValue(group, "ImageURL", imageURL);
            // The invite code is typed, and the popup that follows is accepted.
            Fresh.Run($"type InviteCodeInput {code}", "click EnterButton", "wait 0.5", "click Popup/ButtonArea/AcceptButton", "wait 1");
            // Peers join after the local player, so the local player stays first in the room.
            if (peers) Fresh.Run("peer join p1 Bert", "peer join p2 Carla", "wait 1.5");
        }

        /// <summary>Waits through the PreMeeting and PreLightning phases into the lightning round (the local player's turn).</summary>
        static void ToLightningRound() => Fresh.Run("wait 14");

        /// <summary>
        /// Single fails if no member, or more than one, has the ID.
        /// </summary>
        static Character Avatar(string playfabID) =>
            UnityEngine.Object.FindObjectsOfType<VoiceChatRoomMember>().Single(m => m.PlayfabID == playfabID).GetComponentInChildren<Character>();

        /// <summary>What `show` prints for the character itself.</summary>
        static string Shown(Character character) =>
            Fresh.Run("show " + Player.PathOf(character.gameObject)).Split('\n').First(l => l.Contains("[character ")).Trim();

        static string Info() => Fresh.Run("show VoiceChatRoomInfoVisualizer/InfoAreaUI/InfoText");

        [Fact]
        public void MembersAreListedWithTheirAvatarsLooksAndTalking()
        {
            Meeting();
            var list = Fresh.Run("show VoiceChatRoomMemberList");
            Assert.Contains("MemberName: \"Anna\"", list);
            Assert.Contains("MemberName: \"Bert\"", list);
            Assert.Contains("MemberName: \"Carla\"", list);
            // Three members: the local player and both peers.
            Assert.Equal(3, UnityEngine.Object.FindObjectsOfType<VoiceChatRoomMember>().Length);

            // A message of kind 4 with a look sets that peer's avatar look; the local client sends
            // its own look with kind 4 as well.
            VivoxStandIn.Say(Id("p1"), "4" + BertLook);
            Fresh.Run("wait 0.2");
            Assert.Equal(BertLook, Avatar(Id("p1")).GetCurrentLookString());
            Assert.Contains(VivoxStandIn.SentMessages, m => m.StartsWith("4"));

            Fresh.Run("peer speak p1 on", "wait 0.2");
            // Speaking shows the mic icon above the avatar and the talking sprite in the member
            // list.
            Assert.True(Avatar(Id("p1")).transform.Find("CommentCanvas/Mic").gameObject.activeSelf);
            Assert.Contains("TalkIndicator: <sprite talking>", Fresh.Run("show VoiceChatRoomMemberList"));
            Fresh.Run("peer speak p1 off", "wait 0.2");
            Assert.False(Avatar(Id("p1")).transform.Find("CommentCanvas/Mic").gameObject.activeSelf);
        }

        [Fact]
        public void TheFirstPlayerRunsTheScheduleWithPopupsCameraWhiteboardAndPainting()
        {
            var painting = Path.Combine(Path.GetTempPath(), $"painting-{Guid.NewGuid():N}.png");
            // Fixed image bytes are written to a uniquely named temp file that the room loads as
            // its painting.
            File.WriteAllBytes(painting, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            Meeting(imageURL: painting);
            Assert.True(IsSet(VoiceChatStates.PreMeeting));
            // The KISS01 group's settings have type 1.
            Assert.Equal(1, VoiceChatRoomData.Settings.Type);
            Assert.Contains("<texture painting-", Fresh.Run("show Painting"));
            Assert.Contains("Headline: \"Monday Group\"", Fresh.Run("show Whiteboard"));

            // Two seconds later the room moves to PreLightning with the welcome popup.
            Fresh.Run("wait 2");
            Assert.True(IsSet(VoiceChatStates.PreLightning));
            Assert.Contains("Headline: \"Willkommen!\"", Fresh.Run("show Popup"));
            Fresh.Run("wait 6");
            // The room is loaded as a second scene; its first root object holds the camera rig and
            // the whiteboard.
            var room = SceneManager.GetSceneAt(1).GetRootGameObjects()[0].transform;
            Assert.Equal(new Vector3(0, 3, -6), room.Find("CameraRig").localPosition);
            Assert.Equal(new Vector3(0, 2, 5), room.Find("Room/Whiteboard").position);
            // The whiteboard headline switches to the lightning round's theme.
            Assert.Contains($"Headline: \"{VoiceChatRoomData.Settings.LightningRoundTheme}\"", Fresh.Run("show Whiteboard"));

            Fresh.Run("wait 5");
            Assert.True(IsSet(VoiceChatStates.Lightning));
            // The lightning round begins with the local player's turn.
            Assert.Equal(VoiceChatRoomData.LocalPlayerPlayfabID, State.CurrentPlayer);
        }

        [Fact]
        public void TheMeetingEndsOnTime()
        {
            // A time limit of 30 minutes and 40 seconds leaves 40 seconds of meeting after the
            // pre- and post-meeting quarters.
            Meeting(timeLimit: 1840);
            ToLightningRound();
            Assert.True(IsSet(VoiceChatStates.Lightning));
            Fresh.Run("wait 30");
            Assert.True(IsSet(VoiceChatStates.MeetingOver));
            Assert.Equal(RoomPhase.MeetingFinished, State.Phase);

            // ending during the exchange round's 10-second popup: the meeting-over popup keeps its own 10 seconds
            Meeting("TALK01", timeLimit: 1805, peers: false);
            Fresh.Run("wait 8");
            Assert.True(IsSet(VoiceChatStates.MeetingOver));
            Fresh.Run("wait 6");
            // The meeting-over popup is still up 14 seconds in and gone 4 seconds later.
            Assert.True(IsSet(VoiceChatStates.Popup));
            Fresh.Run("wait 4");
            Assert.False(IsSet(VoiceChatStates.Popup));
        }

        [Fact]
        public void TheMicrophoneIsTakenAndPassedAndMuteFollowsTheTurn()
        {
            Meeting();
            ToLightningRound();
            Assert.True(IsSet(VoiceChatStates.MyTurn));
            // It is the local player's turn, but the microphone stays muted until it is accepted.
            Assert.True(VivoxVoiceManager.Instance.Muted);

            Fresh.Run($"click {Controls}AcceptMikeButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.Talking));
            Assert.False(VivoxVoiceManager.Instance.Muted);
            Fresh.Run($"click {Controls}PassMikeButton", "wait 0.2");
            Assert.False(IsSet(VoiceChatStates.MyTurn));
            Assert.True(VivoxVoiceManager.Instance.Muted);
            // Passing hands the turn to the first peer and mutes the local player again.
            Assert.Equal(Id("p1"), State.CurrentPlayer);
            Assert.Contains("Bert das Wort ergreift", Info());

            Act("p1", "acceptMike");
            Assert.Contains("Bert spricht gerade.", Info());
            Act("p1", "passMike");
            Act("p2", "passMike");
            // Once every member has passed, the room moves to PreExchange.
            Assert.True(IsSet(VoiceChatStates.PreExchange));
        }

        [Fact]
        public void AnUntakenMicrophoneIsPassedOnAfterItsTime()
        {
            Meeting();
            ToLightningRound();
            // After 24 seconds the untaken turn is still the local player's; 8 seconds later it
            // has passed to the first peer.
            Fresh.Run("wait 24");
            Assert.Equal(VoiceChatRoomData.LocalPlayerPlayfabID, State.CurrentPlayer);
            Fresh.Run("wait 8");
            Assert.Equal(Id("p1"), State.CurrentPlayer);

            // Someone else's turn times out on their own client, not on this one.
            Fresh.Run("wait 32");
            Assert.Equal(Id("p1"), State.CurrentPlayer);
        }

        [Fact]
        public void MuteAndUnmuteWhileTalking()
        {
            Meeting();
            ToLightningRound();
            Fresh.Run($"click {Controls}AcceptMikeButton", "wait 0.2", $"click {Controls}MuteButton", "wait 0.1");
            Assert.True(VivoxVoiceManager.Instance.Muted);
            Assert.Contains("UnmuteButton: [button]", Fresh.Run($"show VoiceChatControls"));
            Fresh.Run($"click {Controls}UnmuteButton", "wait 0.1");
            Assert.False(VivoxVoiceManager.Instance.Muted);
        }

        /// <summary>Everyone passes the lightning round, and the exchange round starts.</summary>
        static void ToExchangeRound()
        {
            // The wait of 11 seconds covers the exchange round's 10-second popup.
            ToLightningRound();
            Fresh.Run($"click {Controls}PassMikeButton", "wait 0.2");
            Act("p1", "passMike");
            Act("p2", "passMike");
            Fresh.Run("wait 11");
            Assert.True(IsSet(VoiceChatStates.Exchange));
        }

        static void ToExchangeRoundTalking()
        {
            ToExchangeRound();
            Fresh.Run($"click {Controls}AcceptMikeButton", "wait 0.2");
        }

        [Fact]
        public void FeedbackIsAskedAllowedEndedOrDeclined()
        {
            Meeting();
            ToExchangeRoundTalking();
            // In the exchange round, passing the microphone waits for feedback instead of handing
            // on the turn.
            Fresh.Run($"click {Controls}PassMikeButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.WaitingForFeedback));

            Act("p1", "wantToGiveFeedback");
            Assert.True(IsSet(VoiceChatStates.AcceptDeclineFeedback));
            Assert.Contains("AcceptFeedbackButton: [button]", Fresh.Run("show VoiceChatControls"));
            Fresh.Run($"click {Controls}AcceptFeedbackButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.ReceivingFeedback));
            Assert.Equal(Id("p1"), State.CurrentFeedbackPlayer);
            // While receiving feedback the local player is unmuted, and ending it returns to
            // waiting.
            Assert.False(VivoxVoiceManager.Instance.Muted);
            Fresh.Run($"click {Controls}EndFeedbackButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.WaitingForFeedback));

            Act("p2", "wantToGiveFeedback");
            // Declining leaves the local player waiting and clears the feedback player.
            Fresh.Run($"click {Controls}DeclineFeedbackButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.WaitingForFeedback));
            Assert.True(string.IsNullOrEmpty(State.CurrentFeedbackPlayer));

            // Nobody asks within the waiting time: the microphone goes on.
            Fresh.Run("wait 11");
            // After 11 seconds without a request the turn passes to the first peer.
            Assert.Equal(Id("p1"), State.CurrentPlayer);
        }

        [Fact]
        public void InTheExchangeRoundFeedbackAndUntakenTurnsEndAfterTheirTime()
        {
            Meeting();
            ToExchangeRoundTalking();
            Fresh.Run($"click {Controls}PassMikeButton", "wait 0.2");
            Act("p1", "wantToGiveFeedback");
            // An accepted feedback ends by itself within 61 seconds.
            Fresh.Run($"click {Controls}AcceptFeedbackButton", "wait 61");
            Assert.True(IsSet(VoiceChatStates.WaitingForFeedback));

            Fresh.Run("wait 11");
            Assert.Equal(Id("p1"), State.CurrentPlayer);
            // The next player's turn starts in PreTalk until they take the microphone.
            Assert.Equal(RoomPlayerState.PreTalk, State.CurrentPlayerState);

            // Nobody takes the exchange round's microphone: the first player moves the meeting on.
            Fresh.Run("wait 31");
            Assert.True(IsSet(VoiceChatStates.PreFinishing));
        }

        [Fact]
        public void ALeaverHandsOnTheMicrophoneOrTheFeedback()
        {
            Meeting();
            ToLightningRound();
            Fresh.Run($"click {Controls}PassMikeButton", "wait 0.2");
            Act("p1", "acceptMike");
            // A member who leaves while holding the microphone hands the turn to the next member
            // in PreTalk.
            Fresh.Run("peer leave p1", "wait 1");
            Assert.Equal(Id("p2"), State.CurrentPlayer);
            Assert.Equal(RoomPlayerState.PreTalk, State.CurrentPlayerState);

            Act("p2", "passMike");
            Fresh.Run("wait 11", $"click {Controls}AcceptMikeButton", "wait 0.2");
            Act("p2", "wantToGiveFeedback");
            // If the member giving feedback leaves, the speaker goes back to waiting and the
            // feedback player is cleared.
            Fresh.Run($"click {Controls}AcceptFeedbackButton", "wait 0.2", "peer leave p2", "wait 1");
            Assert.True(IsSet(VoiceChatStates.WaitingForFeedback));
            Assert.True(string.IsNullOrEmpty(State.CurrentFeedbackPlayer));
        }

        [Fact]
        public void WithoutLightningAndFinishingRoundsTheMeetingIsTheExchangeRound()
        {
            // The TALK01 group's settings have neither a lightning nor a finishing round, so the
            // meeting goes straight to PreExchange.
            Meeting("TALK01", peers: false);
            Fresh.Run("wait 3");
            Assert.True(IsSet(VoiceChatStates.PreExchange));
            // Alone in the room, passing the microphone ends the meeting.
            Fresh.Run("wait 11", $"click {Controls}PassMikeButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.MeetingOver));
        }

        [Fact]
        public void InAFreeFlowExchangeAllReadyLetsTheFirstPlayerMoveOn()
        {
            // With rounds set to 121 the exchange round is free flow, and nobody is muted in it.
            Meeting(rounds: "121");
            ToExchangeRound();
            Assert.False(VivoxVoiceManager.Instance.Muted);

            // The toggle adds the local ID to PlayerReadyList without ending the round; once every
            // member is ready, the room moves to PreFinishing.
            Fresh.Run("click EnoughSaidToggle", "wait 0.5");
            Assert.Contains(VoiceChatRoomData.LocalPlayerPlayfabID, PlayFabServerStandIn.GetValue(Group, "PlayerReadyList"));
            Assert.True(IsSet(VoiceChatStates.Exchange));
            foreach (var peer in new[] { "p1", "p2" }) Act(peer, "playerReady", "ready=true");
            Fresh.Run("wait 1");
            Assert.True(IsSet(VoiceChatStates.PreFinishing));
        }

        [Fact]
        public void EmotionsAreSentRateLimitedAndShownOnAvatars()
        {
            Meeting(startTime: 60);
            var me = Avatar(VoiceChatRoomData.LocalPlayerPlayfabID);
            // Wave and Applaud are clicked in quick succession, but only one emotion message of
            // kind 3 goes out.
            Fresh.Run($"click {Controls}EmotionArea/EmoteButton_More", $"click {Controls}EmotionArea/EmoteButton_Wave", $"click {Controls}EmotionArea/EmoteButton_Applaud", "wait 0.1");
            Assert.Single(VivoxStandIn.SentMessages, m => m == "31" || m == "32");
            // The local avatar shows Waving, so the wave was the one sent and the applaud was held
            // back.
            Assert.EndsWith("Waving]", Shown(me));

            // A kind 3 message from a peer plays that emotion on their avatar, which ends within
            // 3.5 seconds.
            VivoxStandIn.Say(Id("p1"), "32");
            Fresh.Run("wait 0.2");
            Assert.EndsWith("Applauding]", Shown(Avatar(Id("p1"))));
            Fresh.Run("wait 3.5");
            Assert.DoesNotContain("Applauding", Shown(Avatar(Id("p1"))));
        }

        [Fact]
        public void WalkingInTheLobbyIsSentAndOthersWalksAreShown()
        {
            Meeting(startTime: 60);
            var me = Avatar(VoiceChatRoomData.LocalPlayerPlayfabID);
            var camera = Camera.main;
            // A free spot of the floor in front of the avatar, between the camera and the others.
            var target = me.transform.position + new Vector3(0, 0, -3);
            var screen = camera.WorldToScreenPoint(target);
            // A click on the floor walks the avatar to within 0.3 of the target and sends a
            // message of kind 2.
            Fresh.Run($"mouse {screen.x:0} {screen.y:0}", "press", "release", "wait 3");
            Assert.Contains(VivoxStandIn.SentMessages, m => m.StartsWith("2"));
            Assert.True(Vector3.Distance(me.transform.position, target) < 0.3f);

            // Holding and dragging the pointer steers the avatar and sends messages of kind 5.
            Fresh.Run("press", "wait 0.5");
            screen = camera.WorldToScreenPoint(me.transform.position + new Vector3(-3, 0, 0));
            Fresh.Run($"mouse {screen.x:0} {screen.y:0}", "wait 0.5", "release");
            Assert.Contains(VivoxStandIn.SentMessages, m => m.StartsWith("5"));

            // A kind 2 message from a peer walks their avatar to (1, 0, 2).
            Fresh.Run("peer say p1 2100|200", "wait 4");
            Assert.True(Vector3.Distance(Avatar(Id("p1")).transform.position, new Vector3(1, 0, 2)) < 0.3f);
        }

        [Fact]
        public void ClocksCountDownWarnAndShowTurnTimes()
        {
            // The extra 400 seconds become the meeting time: 14 seconds into it about 386 seconds
            // are left, shown as hours and minutes, 00:06h.
            Meeting(timeLimit: 1800 + 400);
            ToLightningRound();
            Assert.Contains("GlobalClockText: \"00:06h\"", Fresh.Run("show VoiceChatControls"));
            Assert.Contains("ClockText: \"00:", Fresh.Run("show VoiceChatRoomInfoVisualizer"));
            Fresh.Run("wait 50");
            var shown = Fresh.Run("show VoiceChatControls");
            // After 50 more seconds about 336 seconds are left, shown as minutes and seconds,
            // 05:36, and a hint appears; clicking the clock hides it.
            Assert.Matches("GlobalClockText: \"05:[0-9][0-9]\"", shown);
            Assert.Contains("GlobalClockHint:", shown);
            Fresh.Run($"click {Controls}GlobalClockButton");
            Assert.DoesNotContain("GlobalClockHint:", Fresh.Run("show VoiceChatControls"));
        }

        [Fact]
        public void LeaversAndSilentMembersAreRemoved()
        {
            Meeting();
            // A leaver is removed from PlayerList and from the member list, and a message of kind
            // 8 is sent.
            Fresh.Run("peer leave p1", "wait 1");
            Assert.DoesNotContain(Id("p1"), PlayFabServerStandIn.GetValue(Group, "PlayerList"));
            Assert.Contains("8", VivoxStandIn.SentMessages);
            Assert.DoesNotContain("Bert", Fresh.Run("show VoiceChatRoomMemberList"));

            // Out of audio without leaving: removed as well.
            VivoxStandIn.Drop(Id("p2"));
            Fresh.Run("wait 1");
            Assert.DoesNotContain("Carla", Fresh.Run("show VoiceChatRoomMemberList"));
            Assert.Contains("7", VivoxStandIn.SentMessages);
        }

        [Fact]
        public void ASilentFirstPlayerIsDroppedAfter21Seconds()
        {
            EntryTests.StartAndJoin();
            var group = PlayFabServerStandIn.GroupOfInviteCode("KISS01");
            // The first peer registers and joins voice before the local player enters, so the peer
            // is the first player.
            PlayFabServerStandIn.Login("p1");
            PlayFabServerStandIn.CallAs("p1", "registerPlayerInRoom", new { groupID = group });
            VivoxStandIn.Join(Id("p1"), "Bert", "KISS01");
            // The lowercase code still finds the room.
            Fresh.Run("type InviteCodeInput kiss01", "click EnterButton", "wait 0.5", "click Popup/ButtonArea/AcceptButton", "wait 2");
            Assert.False(VoiceChatRoomData.AmIFirstPlayer());
            // The silent first player is still listed 17 seconds after joining, gone by 29, and
            // the local player becomes first.
            Fresh.Run("wait 15");
            Assert.Contains(Id("p1"), PlayFabServerStandIn.GetValue(group, "PlayerList"));
            Fresh.Run("wait 12");
            Assert.DoesNotContain(Id("p1"), PlayFabServerStandIn.GetValue(group, "PlayerList"));
            Assert.True(VoiceChatRoomData.AmIFirstPlayer());
        }

        [Fact]
        public void LosingTheVoiceLoginReturnsToTheMenuWithTheConnectionNotice()
        {
            Meeting(peers: false);
            // After losing the voice login, the client returns within 6 seconds to the menu with a
            // connection notice.
            VivoxVoiceManager.Instance.Logout();
            Fresh.Run("wait 6");
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
            Assert.False(IsSet(VoiceChatStates.InsideRoom));
            Assert.Contains("Headline: \"Verbindungsproblem\"", Fresh.Run("show Popup"));
            Fresh.Run("click Popup/ButtonArea/AcceptButton");
            Assert.False(IsSet(VoiceChatStates.DisconnectedUnknownError));
        }

        [Fact]
        public void QuittingAloneInARoomLeavesIt()
        {
            Meeting(peers: false);
            Assert.Contains(VoiceChatRoomData.LocalPlayerPlayfabID, PlayFabServerStandIn.GetValue(Group, "PlayerList"));
            var group = Group;
            // Quitting alone in a room removes the local player, leaving PlayerList as an empty
            // JSON array.
            Fresh.Run("quit");
            Assert.True(UnityEngine.Hosting.Engine.HasQuit);
            Assert.Equal("[]", PlayFabServerStandIn.GetValue(group, "PlayerList"));
        }

        [Fact]
        public void AfterTheMeetingTheTimeOverPopupLeadsBackToTheMenu()
        {
            // A limit of 1810 leaves 10 seconds of meeting, which is over by the 30-second wait.
            Meeting(timeLimit: 1810, peers: false);
            Fresh.Run("wait 30");
            Assert.True(IsSet(VoiceChatStates.MeetingOver));
            // Waits out the rest of the first 901 seconds after the room's start, counted on
            // server time.
            Fresh.Run($"wait {901 - (int)(VoiceChatRoomData.GetCurrentServerTime() - State.CurrentStartTime)}");
            var popup = Fresh.Run("show Popup");
            Assert.Contains("Headline:", popup);
            Fresh.Run("click Popup/ButtonArea/AcceptButton", "wait 0.5");
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
            // Accepting the popup leaves the room group and unloads the room scene.
            Assert.Null(VoiceChatRoomData.PlayfabSharedGroupID);
            Assert.Equal(1, SceneManager.sceneCount);
        }

        [Fact]
        public void TheDebugPanelShowsStateAndMembersAndDrivesTheTurn()
        {
            Meeting();
            ToLightningRound();
            // The debug panel lists members and the state, and its accept button takes the
            // microphone as the controls do.
            Assert.Contains("Bert", Fresh.Run("show MemberListDebug"));
            Assert.Contains("LightningRound", Fresh.Run("show StateVisualizer"));
            Fresh.Run("click TalkTools/AcceptMikeButton", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.Talking));
        }
    }
}
