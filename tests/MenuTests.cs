/*
 * Drives the chat tool's main menu through the scripted Fresh host. Each test starts a scene,
 * sends typed commands such as wait, click, show, slide, pick and type, and then checks the
 * printed scene text, PlayerPrefs, Screen and the VoiceChatStates machine. The state machine is
 * static and shared by everything the scene runs. Fresh.Start resets the run, and keepPrefs: true
 * carries saved preferences into a restart, which is how the profile and language tests see stored
 * values.
 */
using System.Linq;
using CALMENO;
using Host;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Hosting;
using VoiceChatRoom;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// The six main menu entries are addressed by the index suffix of their instantiated
        /// clones, so these names depend on the order in which the menu creates its entries.
        /// </summary>
        const string Join = "MainMenuEntry(Clone)[0]", Designer = "MainMenuEntry(Clone)[1]", Settings = "MainMenuEntry(Clone)[2]",
            Help = "MainMenuEntry(Clone)[3]", Privacy = "MainMenuEntry(Clone)[4]", Exit = "MainMenuEntry(Clone)[5]";
        /// <summary>
        /// Used as a saved profile look; a later test compares it verbatim with the designer
        /// character's look string, so the character must give it back unchanged.
        /// </summary>
        const string Look = "1,2,3,4,5,6,7,8,9,10,11,12,13,2,3,1,50,20";

        /// <summary>
        /// Reads the static machine for VoiceChatStates, which every component in the scene shares.
        /// </summary>
        static bool IsSet(VoiceChatStates state) => MultiStateMachine<VoiceChatStates>.IsStateSet(state);

        /// <summary>
        /// Writes a name and look into the prefs of a clean run, then restarts with the prefs kept
        /// so the menu reads them while it loads. The closing wait lets the scene settle before
        /// callers query it.
        /// </summary>
        static void StartWithProfile(string name, string look)
        {
            // The first start only provides clean prefs to write into; the menu sees the values
            // only after the second start.
            Fresh.Start("chattool");
            PlayerPrefs.SetString("Name", name);
            PlayerPrefs.SetString("LookDefinition", look);
            PlayerPrefs.Save();
            Fresh.Start("chattool", keepPrefs: true);
            Fresh.Run("wait 0.1");
        }

        [Fact]
        public void MainMenuListsEntriesAndOffersJoinOnlyWithNameAndLook()
        {
            Fresh.Start("chattool");
            var shown = Fresh.Run("wait 0.1", "show MainMenu");
            Assert.Contains("Treffen beitreten", shown);
            // With no profile saved, the join entry is shown but disabled, and a hint asks for the
            // avatar first.
            Assert.Contains($"{Join}: [button] (disabled)", shown);
            Assert.Contains("Erstelle zuerst deinen Avatar!", shown);
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
            Assert.DoesNotContain("VoiceChatRoomInfoVisualizer", Fresh.Run("show"));

            StartWithProfile("Anna", Look);
            shown = Fresh.Run("show MainMenu");
            // Stripping "\r" lets the check work with either line ending, and the trailing "\n"
            // proves that no "(disabled)" follows the button.
            Assert.Contains($"{Join}: [button]\n", shown.Replace("\r", ""));
            Assert.Contains("PortraitLabel: \"Anna\"", shown);
            Assert.DoesNotContain("Erstelle zuerst", shown);

            // An empty name with a valid look still disables joining, so both values are required.
            StartWithProfile("", Look);
            Assert.Contains($"{Join}: [button] (disabled)", Fresh.Run("show MainMenu"));
        }

        [Fact]
        public void LanguageSwitchRelabelsEverythingAndIsSaved()
        {
            Fresh.Start("chattool");
            // The scene starts in German; the first click switches to English, and the button then
            // labels the language it would switch to next.
            var shown = Fresh.Run("wait 0.1", "click LanguageButton", "show");
            Assert.Contains("LanguageButton/Label: \"DE\"", shown);
            Assert.Contains("Join meeting", shown);
            Assert.Contains("CreateMeetingButton/Label: \"Create meeting\"", shown);
            Fresh.Run($"click {Designer}");
            Assert.Contains("AcceptButton/Label: \"Okay\"", Fresh.Run("show DataEntryButtonsPanel"));
            Assert.Contains("CancelButton/Label: \"Back\"", Fresh.Run("show DataEntryButtonsPanel"));

            // Quitting and restarting with kept prefs shows whether the English choice was stored.
            Fresh.Run("quit");
            Fresh.Start("chattool", keepPrefs: true);
            Assert.Contains("Join meeting", Fresh.Run("wait 0.1", "show MainMenu"));
            Fresh.Run("click LanguageButton");
            Assert.Contains("Treffen beitreten", Fresh.Run("show MainMenu"));
            Assert.Equal("de", PlayerPrefs.GetString("Language"));
        }

        [Fact]
        public void FullscreenToggleAndLinksWork()
        {
            Fresh.Start("chattool");
            // The scene starts fullscreen, so the first click goes windowed, at 960 wide here
            // against 1920 in fullscreen.
            Fresh.Run("wait 0.1", "click FullscreenButton");
            Assert.False(Screen.fullScreen);
            Assert.Equal(960, Screen.width);
            // Each default argument is the opposite of the expected value, so a missing key fails
            // the assertion instead of passing.
            Assert.Equal(0, PlayerPrefs.GetInt("Fullscreen", 1));
            Fresh.Run("click FullscreenButton");
            Assert.True(Screen.fullScreen);
            Assert.Equal(1920, Screen.width);
            Assert.Equal(1, PlayerPrefs.GetInt("Fullscreen", 0));

            var opened = Fresh.Run("click Button_link_kiss", "click Button_link_valrodex", "click Button_link_cc", "click CreateMeetingButton");
            // Splitting on the marker gives one more piece than there are matches: four clicks,
            // five pieces, four links opened.
            Assert.Equal(4, opened.Split("OpenURL: https://").Length - 1);
        }

        [Fact]
        public void PrivacyNoticeOpensItsLinksAndCloses()
        {
            Fresh.Start("chattool");
            Fresh.Run("wait 0.1", $"click {Privacy}");
            Assert.True(IsSet(VoiceChatStates.PrivacyNotice));
            Assert.Contains("PrivacyNotice/SettingsButton: [button]", Fresh.Run("show PrivacyNotice"));
            var opened = Fresh.Run("click SettingsButton", "click PrivacyNoticeButton", "click GarsaVexButton");
            Assert.Contains("OpenURL: https://privacy.invalid/analytics", opened);
            Assert.Contains("OpenURL: https://event-host.example/privacy/", opened);
            Fresh.Run("click PrivacyNotice/CloseButton");
            Assert.False(IsSet(VoiceChatStates.PrivacyNotice));
            // A closed panel prints nothing for its path.
            Assert.Equal("", Fresh.Run("show PrivacyNotice").Trim());
        }

        [Fact]
        public void DesignerNeedsANameThenSavesNameAndLook()
        {
            Fresh.Start("chattool");
            // Accepting with an empty name keeps the designer open and shows the input hint.
            Fresh.Run("wait 0.1", $"click {Designer}", "wait 1", "click AcceptButton");
            Assert.Contains("InputHint: \"Bitte ausfüllen\"", Fresh.Run("show DataEntryPanel"));
            Assert.True(IsSet(VoiceChatStates.CharacterDesigner));

            // The character is taken before the design steps so that its look can be read
            // afterwards.
            var character = GameObject.Find("DesignerCharacter").GetComponent<Character>();
            Fresh.Run("type NameInputField Anna", "click RandomButton", "click ToggleVoice_High", "click DesignButton", "wait 1",
                "click ToggleCategoryBody", "click CategorySkin", "slide SliderBodySize 70", "click Color2",
                "click CategoryShirt", "click Part3", "click Color4", "click AcceptDesignButton", "wait 1");
            // Per the assertions, the slider value 70 becomes BodySize, Color2 becomes SkinTone 2,
            // Color4 becomes ShirtTone 4, and the high voice toggle becomes VoicePitch 1.
            var look = character.GetLookDefinition();
            Assert.Equal(70, look.BodySize);
            Assert.Equal(2, look.SkinTone);
            Assert.Equal(4, look.ShirtTone);
            Assert.Equal(1, look.VoicePitch);

            Fresh.Run("click GenerateCodeButton", "click CopyToClipboardButton");
            // The copy button puts the current look string on the system clipboard.
            Assert.Equal(character.GetCurrentLookString(), GUIUtility.systemCopyBuffer);
            Assert.Contains("Code kopiert!", Fresh.Run("show LookDefinitionPanel"));
            Fresh.Run("click CloseLookDefinitionButton", "click AcceptButton", "wait 0.1");
            Assert.False(IsSet(VoiceChatStates.CharacterDesigner));
            Assert.Equal("Anna", PlayerPrefs.GetString("Name"));
            // Accepting stores both the typed name and the character's look string, which in turn
            // enables joining.
            Assert.Equal(character.GetCurrentLookString(), PlayerPrefs.GetString("LookDefinition"));
            Assert.Contains($"{Join}: [button]\n", Fresh.Run("show MainMenu").Replace("\r", ""));
        }

        [Fact]
        public void DesignerOpensWithTheSavedLookAndCancelKeepsIt()
        {
            StartWithProfile("Anna", Look);
            Fresh.Run($"click {Designer}", "wait 1");
            // The designer loads the saved look string unchanged.
            Assert.Equal(Look, GameObject.Find("DesignerCharacter").GetComponent<Character>().GetCurrentLookString());
            Assert.Contains("NameInputField: [input \"Anna\"]", Fresh.Run("show DataEntryPanel"));
            // The random button changes the look, but cancelling leaves the stored look as it was.
            Fresh.Run("click RandomButton", "click CancelButton");
            Assert.False(IsSet(VoiceChatStates.CharacterDesigner));
            Assert.Equal(Look, PlayerPrefs.GetString("LookDefinition"));
        }

        [Fact]
        public void OptionsSetMixersScreenAndDevicesAndCloseSavesThem()
        {
            Fresh.Start("chattool");
            Fresh.Run("wait 0.1", $"click {Settings}", "wait 0.1");
            var shown = Fresh.Run("show OptionsPanel");
            Assert.Contains("AudioOutputDropdown: [dropdown \"Speakers\" 0/2]", shown);
            Assert.Contains("PlayerID: \"Noch keine ID\"", shown);

            // In this host, device index 1 resolves to the headset entries, resolution index 2
            // gives a width of 1600, the half-resolution toggle stores LowQuality 1 and the
            // windowed toggle stores Fullscreen 0.
            Fresh.Run("slide SliderMusic 0.5", "slide SliderSound 0", "pick AudioInputDropdown 1", "pick AudioOutputDropdown 1",
                "click ToggleCategory_Graphics", "click ToggleHalfRes", "pick ResolutionDropdown 2", "click ToggleWindowed", "click CloseOptionsButton");
            Assert.False(IsSet(VoiceChatStates.Options));
            Assert.Equal(1600, Screen.width);
            Assert.False(Screen.fullScreen);
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));
            Assert.Equal("Headset Earphones", PlayerPrefs.GetString("AudioOutputDevice"));
            Assert.Equal("Headset Microphone", VivoxVoiceManager.Instance.AudioInputDevices.ActiveDevice.Name);
            Assert.Equal(1, PlayerPrefs.GetInt("LowQuality"));
            Assert.Equal(0, PlayerPrefs.GetInt("Fullscreen"));
            // Reads the private mixer field by reflection; FindObjectOfType(true) also finds the
            // panel while it is inactive after closing.
            var mixer = (AudioMixer)SceneKit.Field(typeof(OptionsPanel), "_mixerSound").GetValue(Object.FindObjectOfType<OptionsPanel>(true));
            // A sound slider at 0 sets the mixer's Master parameter to -80 dB.
            Assert.True(mixer.GetFloat("Master", out var db) && db == -80f);

            // Inside a room the options offer the way back: the main scene is built anew.
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.InsideRoom);
            Fresh.Run($"click {Settings}", "click BackToMenuButton", "wait 0.2");
            Assert.False(IsSet(VoiceChatStates.InsideRoom));
            Assert.True(IsSet(VoiceChatStates.Mainmenu));
            // A different mixer reference shows that the options panel belongs to a newly built
            // scene.
            Assert.NotSame(mixer, SceneKit.Field(typeof(OptionsPanel), "_mixerSound").GetValue(Object.FindObjectOfType<OptionsPanel>(true)));
        }

        [Fact]
        public void HelpShowsTheHelpPageAndClosingEndsHelp()
        {
            Fresh.Start("chattool");
            Fresh.Run("wait 0.1", $"click {Help}", "wait 0.2");
            Assert.True(IsSet(VoiceChatStates.Help));
            Assert.Contains("Headline: \"Hilfe\"", Fresh.Run("show HelpPanel"));
            // Clicking the help text opens a mail link.
            Assert.Contains("OpenURL: mailto:hilfe@example.org", Fresh.Run("click HelpPanel/InfoPage/Content/Text"));
            Fresh.Run("click HelpPanel/InfoPage/CloseButton");
            Assert.False(IsSet(VoiceChatStates.Help));
            Assert.Equal("", Fresh.Run("show HelpPanel").Trim());
        }

        [Fact]
        public void ExitEndsTheProgram()
        {
            Fresh.Start("chattool");
            Fresh.Run("wait 0.1", $"click {Exit}");
            // Engine.HasQuit records that the program asked to quit.
            Assert.True(Engine.HasQuit);
        }

        [Fact]
        public void SoundsMusicBackgroundsAndStateFrames()
        {
            Fresh.Start("chattool");
            Fresh.Run("wait 0.1");
            Assert.True(GameObject.Find("Music").GetComponent<AudioSource>().isPlaying);
            Fresh.Run($"click {Settings}");
            // The menu click is heard through a pooled audio source.
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.name.StartsWith("PooledAudioSource") && a.isPlaying);
            Assert.NotNull(GameObject.Find("DarkenBackground"));

            // Login in progress while inside a room shows both the busy indicator and the
            // letterbox bars.
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.LoginInProgress);
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.InsideRoom);
            Fresh.Run("wait 0.1");
            Assert.NotNull(GameObject.Find("BusyIndicator/Busy"));
            Assert.NotNull(GameObject.Find("LetterboxBars/Bars"));
            // Unsetting the state removes the busy indicator at once, without a wait.
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.LoginInProgress);
            Assert.Null(GameObject.Find("BusyIndicator/Busy"));
        }

        [Fact]
        public void DesignerTestSceneOpensTheDesignerAtOnce()
        {
            // The designer scene enters the character designer state on start, without a menu
            // click.
            Fresh.Start("designer");
            Fresh.Run("wait 0.1");
            Assert.True(IsSet(VoiceChatStates.CharacterDesigner));
            Assert.Contains("RandomButton: [button]", Fresh.Run("show"));
        }
    }
}
