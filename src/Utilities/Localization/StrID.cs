/*
 * Holds string constants whose values repeat their own identifiers exactly. Callers can pass
 * compile-checked names instead of string literals, so a misspelled key fails at compile time. The
 * section comments only group the constants for reading; to the compiler this is one flat list.
 * Two constants with the same name would fail to compile, but two with the same value would not.
 */
namespace Utilities.Localization
{

    public static class StrID
    {
        // Popups
        public const string PopupWelcome_Headline = "PopupWelcome_Headline";
        /// <summary>
        /// Renaming a constant does not change its value, so any data keyed by the old string keeps
        /// working until the value itself is edited.
        /// </summary>
        public const string PopupWelcome = "PopupWelcome";

        /// <summary>
        /// The _Headline constants are separate keys from the body constants next to them; nothing
        /// in this class links the two.
        /// </summary>
        public const string PopupExchangeround_Headline = "PopupExchangeround_Headline";
        public const string PopupExchangeround_Standard = "PopupExchangeround_Standard";
        /// <summary>
        /// Standard and Freeflow are two separate values that share the one headline constant
        /// above.
        /// </summary>
        public const string PopupExchangeround_Freeflow = "PopupExchangeround_Freeflow";
        
        public const string PopupLightninground_Headline = "PopupLightninground_Headline";
        /// <summary>
        /// Part1 and Part2 are independent keys; this class does not join them.
        /// </summary>
        public const string PopupLightningroundPart1 = "PopupLightningroundPart1";
        public const string PopupLightningroundPart2 = "PopupLightningroundPart2";
        
        public const string PopupFinishinground_Headline = "PopupFinishinground_Headline";
        public const string PopupFinishinground = "PopupFinishinground";
        
        public const string PopupPostMeeting_Headline = "PopupPostMeeting_Headline";
        public const string PopupPostMeeting = "PopupPostMeeting";

        /// <summary>
        /// Because these are const, their values are copied into calling code at compile time, so
        /// changing a value here requires rebuilding every caller.
        /// </summary>
        public const string Comment_Hallo = "Comment_Hallo";
        public const string Comment_HalloIchBin = "Comment_HalloIchBin";

        /// <summary>
        /// The UILabel_ prefix is part of both the name and the value.
        /// </summary>
        public const string UILabel_Frage = "UILabel_Frage";
        public const string UILabel_Okay = "UILabel_Okay";
        public const string UILabel_Verstanden = "UILabel_Verstanden";
        public const string UILabel_RaumVerlassen = "UILabel_RaumVerlassen";
        public const string UILabel_Gruppenregeln = "UILabel_Gruppenregeln";
        public const string UILabel_KeineRegeln = "UILabel_KeineRegeln";


        // Hints
        public const string Hint_FreiSprechen = "Hint_FreiSprechen";
        public const string Hint_DuHastDasWort = "Hint_DuHastDasWort";
        public const string Hint_AnDerReiheWasSagen = "Hint_AnDerReiheWasSagen";
        public const string Hint_WasSagen = "Hint_WasSagen";
        public const string Hint_NurZuhoeren = "Hint_NurZuhoeren";
        public const string Hint_AlleKoennenMeldenWasSagen = "Hint_AlleKoennenMeldenWasSagen";
        public const string Hint_WarteAufRueckmeldungen = "Hint_WarteAufRueckmeldungen";
        /// <summary>
        /// Names ending in 1 and 2 come in pairs of separate keys. Nothing here combines them or
        /// puts any value between them.
        /// </summary>
        public const string Hint_WillstDuRueckmeldungenVonXYZulassen1 = "Hint_WillstDuRueckmeldungenVonXYZulassen1";
        public const string Hint_WillstDuRueckmeldungenVonXYZulassen2 = "Hint_WillstDuRueckmeldungenVonXYZulassen2";
        public const string Hint_RueckmeldungVonXYBeideSprechen1 = "Hint_RueckmeldungVonXYBeideSprechen1";
        public const string Hint_RueckmeldungVonXYBeideSprechen2 = "Hint_RueckmeldungVonXYBeideSprechen2";
        public const string Hint_RueckmeldungZulassen = "Hint_RueckmeldungZulassen";
        public const string Hint_WaehrendRueckmeldungSprechen = "Hint_WaehrendRueckmeldungSprechen";
        public const string Hint_RueckmeldungGeben = "Hint_RueckmeldungGeben";
        public const string Hint_WarteAufFreigabeRueckmeldung = "Hint_WarteAufFreigabeRueckmeldung";
        public const string Hint_DuKannstRueckmeldungGebenBeideSprechen = "Hint_DuKannstRueckmeldungGebenBeideSprechen";
        public const string Hint_BeitragRueckmeldung = "Hint_BeitragRueckmeldung";
        public const string Hint_UseMuteButton = "Hint_UseMuteButton";

        // Menu
        public const string Menu_JoinMeeting = "Menu_JoinMeeting";
        /// <summary>
        /// Each menu value keeps the Menu_ prefix, as in its identifier.
        /// </summary>
        public const string Menu_Settings = "Menu_Settings";
        public const string Menu_CharacterDesigner = "Menu_CharacterDesigner";
        public const string Menu_Help = "Menu_Help";
        public const string Menu_Exit = "Menu_Exit";
        public const string Menu_JoinFair = "Menu_JoinFair";
        public const string Menu_ImprintAndPrivacy = "Menu_ImprintAndPrivacy";
        public const string Menu_StartGame = "Menu_StartGame";
        public const string Menu_CreateAvatar = "Menu_CreateAvatar";
        public const string Menu_LowQuality = "Menu_LowQuality";
        public const string Menu_QualityExplanation = "Menu_QualityExplanation";
        public const string Menu_MusicVolume = "Menu_MusicVolume";
        public const string Menu_SoundVolume = "Menu_SoundVolume";
        public const string Menu_AudioInput = "Menu_AudioInput";
        public const string Menu_AudioOutput = "Menu_AudioOutput";
        public const string Menu_BackToMainmenu = "Menu_BackToMainmenu";
        public const string Menu_BodySize = "Menu_BodySize";
        public const string Menu_BodyWeight = "Menu_BodyWeight";


        // Designer
        public const string Designer_Customize = "Designer_Customize";
        /// <summary>
        /// Designer constants follow the same rule: value and identifier are spelled the same.
        /// </summary>
        public const string Designer_Look = "Designer_Look";
        public const string Designer_Random = "Designer_Random";
        public const string Designer_NameYourAvatar = "Designer_NameYourAvatar";
        public const string Designer_EnterName = "Designer_EnterName";
        public const string Designer_WhichVoice = "Designer_WhichVoice";
        public const string Designer_VoiceDeep = "Designer_VoiceDeep";
        public const string Designer_VoiceHigh = "Designer_VoiceHigh";
        public const string Designer_FillIn = "Designer_FillIn";
        public const string Designer_Head = "Designer_Head";
        public const string Designer_Body = "Designer_Body";
        public const string Designer_HeadCover = "Designer_HeadCover";
        public const string Designer_Eyebrows = "Designer_Eyebrows";
        public const string Designer_Features = "Designer_Features";
        public const string Designer_Nose = "Designer_Nose";
        public const string Designer_Beard = "Designer_Beard";
        public const string Designer_Glasses = "Designer_Glasses";
        public const string Designer_ClothingUpper = "Designer_ClothingUpper";
        public const string Designer_ClothingLower = "Designer_ClothingLower";
        public const string Designer_Shoes = "Designer_Shoes";
        public const string Designer_Skintone = "Designer_Skintone";

        // Join/Room...
        public const string Join_EnterRoom = "Join_EnterRoom";
        /// <summary>
        /// Join_RoomCode and Join_EnterRoomCode are different keys, despite the similar spelling.
        /// </summary>
        public const string Join_RoomCode = "Join_RoomCode";
        public const string Join_EnterRoomCode = "Join_EnterRoomCode";
        public const string Join_Enter = "Join_Enter";


        /// <summary>
        /// These labels sit outside any section comment; grouping does not affect lookup.
        /// </summary>
        public const string UILabel_Retry = "UILabel_Retry";
        public const string UILabel_Back = "UILabel_Back";
        public const string UILabel_Hint = "UILabel_Hint";
        /// <summary>
        /// A Hint_ key placed among UILabel_ keys; the prefix, not the position, is what the value
        /// carries.
        /// </summary>
        public const string Hint_MicAccess = "Hint_MicAccess";
        public const string UILabel_Agree = "UILabel_Agree";

        /// <summary>
        /// Grouping is only for reading: Hint_ keys appear both here and in the Hints section
        /// above.
        /// </summary>
        public const string Hint_MeetingStartsSoon = "Hint_MeetingStartsSoon";
        public const string Hint_MeetingStartsIn = "Hint_MeetingStartsIn";
        public const string Hint_MeetingIsAboutToStart = "Hint_MeetingIsAboutToStart";
        /// <summary>
        /// Another 1 and 2 pair of independent keys.
        /// </summary>
        public const string Hint_WaitingForXYToSpeak1 = "Hint_WaitingForXYToSpeak1";
        public const string Hint_WaitingForXYToSpeak2 = "Hint_WaitingForXYToSpeak2";
        public const string Hint_IsTalking = "Hint_IsTalking";
        public const string Hint_XYWantsToGiveFeedback = "Hint_XYWantsToGiveFeedback";
        public const string Hint_XYIsGivingFeedback = "Hint_XYIsGivingFeedback";
        public const string Hint_PassingMic = "Hint_PassingMic";
        public const string Hint_MeetingIsOver = "Hint_MeetingIsOver";
        public const string Hint_GlobalTimeIsAboutOver = "Hint_GlobalTimeIsAboutOver";
        /// <summary>
        /// A Popup headline and body pair placed among hints; the headline key is still separate
        /// from its body key.
        /// </summary>
        public const string PopupGlobalTimeOver_Headline = "PopupGlobalTimeOver_Headline";
        public const string PopupGlobalTimeOver = "PopupGlobalTimeOver";

        /// <summary>
        /// Short button-style labels; each is its own key.
        /// </summary>
        public const string UILabel_Ready = "UILabel_Ready";
        public const string UILabel_Accept = "UILabel_Accept";
        public const string UILabel_NoMoreFeedback = "UILabel_NoMoreFeedback";
        public const string UILabel_Interrupt = "UILabel_Interrupt";
        public const string UILabel_Decline = "UILabel_Decline";
        public const string UILabel_Feedback = "UILabel_Feedback";
        
        /// <summary>
        /// A label constant in its own group of one.
        /// </summary>
        public const string UILabel_CurrentPhase = "UILabel_CurrentPhase";

        public const string UILabel_EnoughSaid = "UILabel_EnoughSaid";

        public const string UILabel_CreateMeeting = "UILabel_CreateMeeting";

        /// <summary>
        /// UILabel_Personal_ID and UILabel_NoPersonal_ID differ only by the inserted No, so each
        /// needs its own entry.
        /// </summary>
        public const string UILabel_Personal_ID = "UILabel_Personal_ID";
        public const string UILabel_NoPersonal_ID = "UILabel_NoPersonal_ID";

        /// <summary>
        /// Settings-page labels grouped together; their order has no effect.
        /// </summary>
        public const string UILabel_General = "UILabel_General";
        public const string UILabel_Graphics = "UILabel_Graphics";
        public const string UILabel_Resolution = "UILabel_Resolution";
        public const string UILabel_Windowmode = "UILabel_Windowmode";


        /// <summary>
        /// Labels that sit next to the popup headline keys above but are distinct from them.
        /// </summary>
        public const string UILabel_Welcome = "UILabel_Welcome";
        public const string UILabel_FinishingRound = "UILabel_FinishingRound";
        public const string UILabel_LightningRound = "UILabel_LightningRound";
        public const string UILabel_GoodBye = "UILabel_GoodBye";


        // Disconnects, LoginResults, RoomEnterResults
        public const string UILabel_ConnectionProblem = "UILabel_ConnectionProblem";

        // RoomEnterResults
        public const string RoomEnterResult_InvalidCode = "RoomEnterResult_InvalidCode";
        /// <summary>
        /// Each RoomEnterResult_ value is a separate key; this class has no mapping from results to
        /// these strings.
        /// </summary>
        public const string RoomEnterResult_MeetingOver = "RoomEnterResult_MeetingOver";
        public const string RoomEnterResult_MeetingNotOpenYet = "RoomEnterResult_MeetingNotOpenYet";
        public const string RoomEnterResult_MeetingFull = "RoomEnterResult_MeetingFull";
        public const string RoomEnterResult_ErrorJoiningRoom = "RoomEnterResult_ErrorJoiningRoom";
        public const string RoomEnterResult_ErrorJoiningVoiceChat = "RoomEnterResult_ErrorJoiningVoiceChat";

        // LoginResults
        public const string LoginFailed_Default = "LoginFailed_Default";

        // DiscoSubStates
        public const string Popup_DisconnectedUnknownError = "Popup_DisconnectedUnknownError";
    }
}
