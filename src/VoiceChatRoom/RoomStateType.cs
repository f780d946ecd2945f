using System;
using PlayFab.Json;
using UnityEngine;

namespace VoiceChatRoom
{
    public enum MenuType
    {
        ChatTool,
        Fair,
        Adventure
    }

    /// <summary>
    /// Used as MultiStateMachine bits, so the values must stay consecutive from zero and keep no
    /// explicit numbers.
    /// </summary>
    public enum VoiceChatStates
    {
        // Main Menu
        Mainmenu,
        Options,
        Map,
        CharacterDesigner,
        InfoPage,
        Quit,
        Popup,
        Help,
        
        // Login
        RequestMicrophonePermission,
        RequestMicrophonePermissionSuccess,
        Login,
        LoginInProgress,
        LoginSuccessful,
        LoginFailed,

        // overworld
        RoomSelection,
        JoiningRoom,
        JoinRoomSucessful,
        
        // In Room
        Introduction,
        IntroductionComplete,

        // In Game
        InsideRoom,
        InGame,
        
        PreMeeting,
        
        PreLightning,
        Lightning,
        PreExchange,
        Exchange,
        PreFinishing,
        Finishing,

        MeetingOver,

        /// <summary>
        /// Set while this player has the microphone.
        /// </summary>
        MyTurn, // hat das mikro

        // In Game Sub-States
        IAmFeedBackGiver, // Feedback gebende Person
        PreTalk,
        Talking,
        /// <summary>
        /// Waiting for the feedback request to be released.
        /// </summary>
        WaitingForFeedback, // warte auf Freigabe
        /// <summary>
        /// Showing the button that allows or declines feedback.
        /// </summary>
        AcceptDeclineFeedback, // Freigabebutton
        /// <summary>
        /// Speaking while feedback is being given.
        /// </summary>
        ReceivingFeedback, // während Feedback sprechen

        PrivacyNotice,

        // stuff
        ResetToMainmenu,
        JoinRoomFailed,

        // Disconnects
        DisconnectedUnknownError, //UILabel_DisconnectedUnkownError
    }

    /// <summary>
    /// Values are mapped to emote slots, so changing a number changes which animation plays.
    /// </summary>
    public enum ChatMemberEmotions
    {
        // For now, these match the Slot Index ID's for each emote, but we can always add
        // new emotes and change the numbers below for mapping without impacting the actual
        // emote slot that is assigned in the Animator.
        Neutral=0,
        Wave=1,
        Applaud=2,
        Shrug=3,
        Nodding=4,
        No=5,
        Signal=6,
        Emoticon0=7,
        Emoticon1=8,
        Emoticon2=9,
        Emoticon3=10,
        Emoticon4=11,
        ThumbUp = 12
    }
    
    /// <summary>
    /// NotInitialized is 99, apart from the phase sequence, so it cannot be reached by stepping
    /// through the phases.
    /// </summary>
    public enum RoomPhase
    {
        PreMeeting,
        PreLightningRound,
        LightningRound,
        PreExchangeRound,
        ExchangeRound,
        PreFinishingRound,
        FinishingRound,
        MeetingFinished,
        NotInitialized = 99,
    }

    /// <summary>
    /// Sub-state of the current speaker within a round.
    /// </summary>
    public enum RoomPlayerState
    {
        // Default Talking State
        PreTalk, // during intro and if nothing else is happening
        Talking, // if talking is active and no modi are required

        // Feedback
        FeedbackWaiting,
        FeedbackAllowDisallow,
        ReceivingFeedback,
    }
    
    /// <summary>
    /// Durations in seconds.
    /// </summary>
    public static class VoiceChatConstants
    {
        /// <summary>
        /// Time allowed to accept the microphone when it is passed on.
        /// </summary>
        public const uint MikeAcceptTime = 30;
        
        public const uint LightningTalkTime = 60;
        public const uint FinishingTalkTime = 60;

        public const uint PreLightningTime = 10;
        public const uint PreExchangeTime = 10;
        public const uint PreFinishingTime = 10;
        
        /// <summary>
        /// Time allowed for a feedback request before it lapses.
        /// </summary>
        public const uint FeebackWaitingTime = 10;
        public const uint FeedbackReceivingTime = 60; // feedback
        
        /// <summary>
        /// 900 seconds is 15 minutes; these are int while the others are uint.
        /// </summary>
        public const int PreMeetingTime = 900;
        public const int PostMeetingTime = 900;
        
    }
}
