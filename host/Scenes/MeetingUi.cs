// The chattool scene's login, room selection and in-room parts: Login, RoomSelection, the meeting controls,
// the room visualizers with the member prefab, the member list and the debug panel; and the room scenes.
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    public static class MeetingUi
    {
        /// <summary>The room scenes RoomSelection loads by room type, each one MeetingRoom at its root.</summary>
        public static readonly string[] RoomScenes =
        {
            "Assembly_Meetingroom_KISS_Small", "Assembly_Meetingroom_KISS_Large", "Assembly_Meetingroom_Forest_Small", "Assembly_Meetingroom_Forest_Large",
            "Assembly_Meetingroom_Beach_Small", "Assembly_Meetingroom_Beach_Large", "Assembly_Meetingroom_Cabin_Small", "Assembly_Meetingroom_Cabin_Large",
        };

        /// <summary>
        /// The eight names cover four settings, each in a Small and a Large version, and each name
        /// becomes its own scene here.
        /// </summary>
        public static void RegisterRoomScenes()
        {
            // Each foreach iteration gets its own name variable, so every lambda builds its own
            // room rather than the last one in the list.
            foreach (var name in RoomScenes)
                Engine.RegisterScene(name, () => Avatars.MeetingRoom(name, null, true));
        }

        public static void Login(Menus.Parts parts)
        {
            var go = Ui("Login", parts.Canvas.transform);
            var buttons = Ui("ButtonArea", go.transform);
            var result = Ui("ResultArea", go.transform);
            // The back and retry buttons live in ButtonArea and the result label in ResultArea,
            // while the progress label sits directly under Login with "..." as its text.
            Wire(Add<Login>(go, "_buttonArea", buttons, "_resultArea", result,
                "_backButton", Menus.SoundButton(parts, "BackButton", buttons.transform), "_retryButton", Menus.SoundButton(parts, "RetryButton", buttons.transform),
                "_loginResultLabel", Label("LoginResultLabel", result.transform), "_progressArea", Label("ProgressArea", go.transform, "...").gameObject));
        }

        public static void RoomSelection(Menus.Parts parts)
        {
            var go = Ui("RoomSelection", parts.Canvas.transform);
            // Unlike the other parts, RoomSelection's references are public fields set one by one,
            // and Wire runs only after all of them are in place.
            var selection = go.AddComponent<RoomSelection>();
            selection.InputArea = Ui("InputArea", go.transform);
            selection.ButtonArea = Ui("ButtonArea", go.transform);
            selection.EnterRoomResultArea = Ui("EnterRoomResultArea", go.transform);
            // The invite field and the paste button go under InputArea, and the enter and back
            // buttons go under ButtonArea.
            selection.InviteCodeInput = Ui("InviteCodeInput", selection.InputArea.transform).AddComponent<TMPro.TMP_InputField>();
            selection.PasteButton = Menus.SoundButton(parts, "PasteButton", selection.InputArea.transform);
            selection.EnterRoomButton = Menus.SoundButton(parts, "EnterButton", selection.ButtonArea.transform);
            selection.BackButton = Menus.SoundButton(parts, "BackButton", selection.ButtonArea.transform);
            selection.EnterRoomResultLabel = Label("EnterRoomResultLabel", selection.EnterRoomResultArea.transform);
            selection.ProgressArea = Label("ProgressArea", go.transform, "...").gameObject;
            Wire(selection);
        }

        /// <summary>The in-room parts: controls, visualizers with the member prefab, member list, world input and the debug panel.</summary>
        public static void Room(Menus.Parts parts, Popup popup)
        {
            var canvas = parts.Canvas.transform;
            var controlsObject = Ui("VoiceChatControls", canvas);
            var emotionArea = Ui("EmotionArea", controlsObject.transform);
            // The clock text is a label inside the clock button, while the hint is a separate
            // label under the controls.
            var clockButton = Button("GlobalClockButton", controlsObject.transform);
            var controls = Add<VoiceChatControls>(controlsObject, "_theme", parts.Theme, "Clip_PhaseChange", parts.ClickSound,
                "_portrait", Menus.Portrait(parts, "Portrait", controlsObject.transform), "_emotionArea", emotionArea,
                "_globalClockButton", clockButton, "_globalClockText", Label("GlobalClockText", clockButton.transform),
                "_globalClockHint", Label("GlobalClockHint", controlsObject.transform).gameObject, "UnmuteHint", Label("UnmuteHint", controlsObject.transform).gameObject);
            // The inner Wire gets the emotion area and a name filter: _moreEmotes passes by
            // equality, while _emotionArea fails because it differs from _emote at its sixth
            // character; the result then goes through Wire again without a filter.
            Wire(Wire(controls, emotionArea.transform, field => field.StartsWith("_emote") || field == "_moreEmotes"));
            // Runs after both Wire calls and includes inactive buttons, so every button under the
            // controls at that point plays the click sound.
            foreach (var button in controls.GetComponentsInChildren<Button>(true))
                Add<CALMENO.SimpleAudioButton>(button.gameObject, "ClipOnClick", parts.ClickSound);

            // The local player's prefab is built apart from parts.CharacterPrefab, so the mouse
            // movement and local player components go on it alone.
            var playerPrefab = Avatars.CharacterPrefab(parts.Theme);
            playerPrefab.name = "PlayerCharacter";
            playerPrefab.gameObject.AddComponent<CharacterMouseMovement>();
            playerPrefab.gameObject.AddComponent<VoiceChatLocalPlayer>();
            // The member prefab holds both character prefabs: the shared one and the player one
            // built just above.
            var memberPrefab = Engine.Prefab("VoiceChatRoomMember", go =>
                Add<VoiceChatRoomMember>(go, "_characterPrefab", parts.CharacterPrefab, "_characterPlayerPrefab", playerPrefab)).GetComponent<VoiceChatRoomMember>();

            // The popup comes from the caller; in the chattool build it is the one Menus.Popup
            // made.
            Add<VoiceChatRoomVisualizer>(Obj("VoiceChatRoomVisualizer"), "_voiceChatControls", controls, "_popup", popup,
                "_voiceChatRoomMemberPrefab", memberPrefab, "_mixerMusic", parts.MusicMixer, "_mixerSound", parts.SoundMixer);
            var infoObject = Ui("VoiceChatRoomInfoVisualizer", canvas);
            var infoArea = Ui("InfoAreaUI", infoObject.transform);
            var clock = Ui("Clock", infoArea.transform);
            var enoughSaid = Ui("EnoughSaidArea", infoArea.transform);
            var info = Add<VoiceChatRoomInfoVisualizer>(infoObject, "Clip_PhaseChange", parts.ClickSound,
                "_infoAreaUI", infoArea, "_clock", clock, "_clockText", Label("ClockText", clock.transform), "EnoughSaidArea", enoughSaid);
            // Follows the same two passes as the controls: the EnoughSaid fields with the
            // enough-said area first, then the whole info area.
            Wire(Wire(info, enoughSaid.transform, field => field.StartsWith("EnoughSaid")), infoArea.transform);
            Obj("WorldInteractionManager").AddComponent<WorldInteractionManager>();

            var entryPrefab = Engine.Prefab("MemberEntry", go =>
            {
                // A RectTransform is added by hand, which turns the prefab root into a UI object.
                go.AddComponent<RectTransform>();
                var banner = Ui("StateBanner", go.transform);
                // All sprites come through the Sprite helper by resource name, and the talk
                // indicator's image gets the talking sprite.
                Wire(Add<VoiceChatRoomMemberEntry>(go, "_portrait", Menus.Portrait(parts, "Portrait", go.transform),
                    "_talkIndicator", Ui("TalkIndicator", go.transform).Also(t => t.AddComponent<Image>().sprite = Sprite("talking")),
                    "_stateBanner", banner, "_stateBannerIcon", Ui("StateBannerIcon", banner.transform).AddComponent<Image>(),
                    "_spriteMicOff", Sprite("mic_off"), "_spriteMicOn", Sprite("mic_on"), "_spriteMic", Sprite("mic"),
                    "_spriteSpeakerOn", Sprite("speaker_on"), "_spriteSpeakerOff", Sprite("speaker_off"), "_giveFeedback", Sprite("give_feedback")));
            }).GetComponent<VoiceChatRoomMemberEntry>();
            var list = Ui("VoiceChatRoomMemberList", canvas);
            // The visible list gets the MemberEntry prefab in its MemberDebugPanelPrefab field,
            // and the debug list below gets MemberDebug in the same field.
            Add<VoiceChatRoomMemberList>(list, "UserInfoPanel", Ui("UserInfoPanel", list.transform).transform, "MemberDebugPanelPrefab", entryPrefab);

            var debug = Ui("DebugPanel", canvas);
            // The talk tools, the state view and the debug member list are all built under the
            // DebugPanel object.
            Wire(Ui("TalkTools", debug.transform).AddComponent<VoiceChatTalkTools>());
            Wire(Ui("StateVisualizer", debug.transform).AddComponent<VoiceChatRoomStateVisualizerDebug>());
            var debugEntry = Engine.Prefab("MemberDebug", go =>
            {
                go.AddComponent<RectTransform>();
                Wire(go.AddComponent<VoiceChatRoomMemberDebug>());
            }).GetComponent<VoiceChatRoomMemberDebug>();
            var debugList = Ui("MemberListDebug", debug.transform);
            Add<VoiceChatRoomMemberListDebug>(debugList, "UserInfoPanel", Ui("UserInfoPanel", debugList.transform).transform, "MemberDebugPanelPrefab", debugEntry);
        }

        /// <summary>
        /// Resources.Load returns null when no Sprite of that name is in a Resources folder, so a
        /// missing icon leaves its field null.
        /// </summary>
        static Sprite Sprite(string name) => Resources.Load<Sprite>(name);
    }
}
