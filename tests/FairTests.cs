/*
 * Tests of the fair scene drive a fresh build through Fresh.Run lines (click, wait, mouse, press,
 * key, show) and check the printed output, the flags of the shared state machine, component fields
 * read by reflection and saved prefs. Most tests begin with Enter, which saves a look, starts the
 * fair from the menu, closes the help page and waits out the walk to the start point. Events and
 * Event build an events JSON that TempFile writes to disk. Enter's callback sets that file on
 * FairEventSystem before the first frame, so timed announcements and stand pages can be checked
 * against the wall clock.
 */
using System;
using System.IO;
using System.Linq;
using CALMENO;
using Host;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;
using VoiceChatRoom;
using Xunit;
using static VoiceChatRoom.VoiceChatStates;

namespace Tests
{
    public class FairTests
    {
        /// <summary>
        /// A look definition of 18 comma-separated values, saved under LookDefinition so the
        /// player's look can be compared with it.
        /// </summary>
        const string Look = "1,2,3,4,5,6,7,8,9,10,11,12,13,2,3,1,50,20";
        /// <summary>
        /// Booth models appear as clones under their spawners, and the number after BoothModel
        /// follows the booth type ID: Initialize with BoothTypeID 8 yields BoothModel8(Clone).
        /// </summary>
        const string Kiss = "BoothKiss/BoothModel1(Clone)", Cafe = "BoothCafe/BoothModel2(Clone)";

        /// <summary>
        /// Flags are read from the static MultiStateMachine, so several states can hold at once, as
        /// InGame together with Help.
        /// </summary>
        static bool IsSet(VoiceChatStates state) => MultiStateMachine<VoiceChatStates>.IsStateSet(state);
        /// <summary>
        /// Looks the object up by its scene path through Player.Find, for checks the printed output
        /// can't make.
        /// </summary>
        static T Get<T>(string path) => Player.Find(path).GetComponent<T>();
        /// <summary>
        /// Reads a non-public field by reflection, as needed for the playable graph, the colour
        /// theme and the comment's audio source.
        /// </summary>
        static object Private(object target, string field) => SceneKit.Field(target.GetType(), field).GetValue(target);
        /// <summary>
        /// Looked up anew on each access, so it follows the player of the current run.
        /// </summary>
        static Character Me => Get<Character>("Player");

        /// <summary>A saved look, the fair started, its help closed and the walk to the start point done.</summary>
        static void Enter(Action beforeStart = null)
        {
            Fresh.Start("fair");
            // The look is stored before any frame runs; on fresh prefs without one, the menu's
            // start entry shows as disabled.
            PlayerPrefs.SetString("LookDefinition", Look);
            // Runs after the look is saved but before the first frame, so a test can set a field,
            // such as the events file, before the scene reads it.
            beforeStart?.Invoke();
            // The closing 3 seconds let the walk to the start point finish; the first test shows
            // that the walk begins only when help closes.
            Fresh.Run("wait 0.1", "click MainMenuEntry(Clone)[0]", "click HelpPanel/InfoPage/CloseButton", "wait 3");
        }

        public static string TempFile(string name, string text)
        {
            // A GUID prefix keeps names unique across tests while the given name stays readable at
            // the end of the path.
            var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}-{name}");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void FairMenuDesignsALookThenStartsWithHelpAndMovesThePlayerIn()
        {
            Fresh.Start("fair");
            // With fresh prefs no look is saved yet, so entry 0 (start) is printed as a disabled
            // button.
            Assert.Contains("MainMenuEntry(Clone)[0]: [button] (disabled)", Fresh.Run("wait 0.1", "show MainMenu"));
            // Entry 1 opens the look designer, and AcceptButton saves its look into
            // LookDefinition.
            Fresh.Run("click MainMenuEntry(Clone)[1]", "wait 1", "click AcceptButton", "wait 1");
            var look = PlayerPrefs.GetString("LookDefinition");
            Assert.NotEqual("", look);
            Assert.True(IsSet(Mainmenu));

            Fresh.Run("click MainMenuEntry(Clone)[0]");
            // Starting sets InGame and Help together and clears Mainmenu.
            Assert.True(IsSet(InGame) && IsSet(Help) && !IsSet(Mainmenu));
            Assert.Equal(look, Me.GetCurrentLookString());
            Assert.Contains("Banner: \"KISS Selbsthilfe\"", Fresh.Run("show BoothsRoot"));
            Assert.Contains("Banner: \"Begegnungscafé\"", Fresh.Run("show BoothsRoot"));
            Assert.Contains("Headline: \"Hilfe\"", Fresh.Run("show HelpPanel"));

            // Closing help starts the walk; after 3 more seconds the player stands within 0.2 of
            // (0, 0, 12).
            Fresh.Run("click HelpPanel/InfoPage/CloseButton", "wait 0.1");
            Assert.False(IsSet(Help));
            Assert.True(Me.IsCurrentlyWalking);
            Fresh.Run("wait 3");
            Assert.True(Vector3.Distance(new Vector3(0, 0, 12), Me.transform.position) < 0.2f);
            Assert.Contains("OptionsButton: [button]", Fresh.Run("show FairControls"));
        }

        [Fact]
        public void TheFairTakesTheLookSavedUnderTheDebugProfile()
        {
            // The host is started with the debug profile argument and a script that designs a
            // look, starts the fair and prints both the player and the designer character.
            var shown = PreviewTests.Host("debugprofile Bea", "fair", "wait 0.1\nclick MainMenuEntry(Clone)[1]\nwait 1\nclick AcceptButton\nwait 1\n" +
                "click MainMenuEntry(Clone)[0]\nshow Player\nshow DesignerCharacter\n");
            // Takes the third space-separated token of each character line; both lines are cut the
            // same way, so equal tokens mean equal looks.
            var looks = shown.Split('\n').Where(l => l.Contains("[character ")).Select(l => l.Split(' ')[2]).ToList();
            Assert.Equal(2, looks.Count);
            Assert.Equal(looks[0], looks[1]);
        }

        [Fact]
        public void ClickingTheFloorWalksThereAndHoldingSteers()
        {
            Enter();
            var start = Me.transform.position;
            // A click on the floor below the screen's middle walks the player forward by 8 to 12
            // units along z, and the walk has ended within 4 seconds.
            Fresh.Run("mouse 960 700", "press", "release", "wait 4");
            Assert.InRange(Me.transform.position.z, start.z + 8, start.z + 12);
            Assert.False(Me.IsCurrentlyWalking);

            var x = Me.transform.position.x;
            // Holding the button over a point to the right steers the player more than one unit in
            // +x within a second.
            Fresh.Run("mouse 1500 600", "press", "wait 1");
            Assert.True(Me.transform.position.x > x + 1);
            // After release and half a second the position stays exactly the same for another
            // second, so releasing stops the walk.
            Fresh.Run("release", "wait 0.5");
            var stopped = Me.transform.position;
            Fresh.Run("wait 1");
            Assert.Equal(stopped, Me.transform.position);
        }

        [Fact]
        public void HoverOutlinesWithTheHandCursorClicksTriggerAndEscapeCloses()
        {
            Enter();
            // The click starts the wheel's playable graph with the clip named Spin as its root.
            Fresh.Run("click FortuneWheel");
            var graph = (PlayableGraph)Private(Get<TriggerAction_PlayAnimation>("FortuneWheel"), "_playableGraph");
            Assert.True(graph.IsPlaying());
            Assert.Equal("Spin", ((AnimationClipPlayable)graph.GetRootPlayable(0)).GetAnimationClip().name);
            // The pointer still rests on the wheel after the click, so it stays outlined and the
            // cursor is the hand.
            Assert.Contains("FortuneWheel: [outlined]", Fresh.Run("show FortuneWheel"));
            Assert.Equal("cursor_hand", Cursor.current.name);

            // Moving the pointer to the bottom edge takes it off the wheel; the empty line is
            // passed to the host before the outline is checked again.
            Fresh.Run("mouse 960 1070", "");
            Assert.Equal("", Fresh.Run("show FortuneWheel").Trim());
            Assert.Null(Cursor.current);

            // Escape closes an open info page, and below it an open options panel as well.
            Fresh.Run($"click {Kiss}/InfoHolder", "wait 0.1", "key Escape");
            Assert.False(IsSet(InfoPage));
            Assert.Equal("", Fresh.Run("show WorldInfoPage").Trim());
            Fresh.Run("click OptionsButton", "key Escape");
            Assert.False(IsSet(Options));
        }

        [Fact]
        public void InfoHoldersOpenTheirPageWithImagesAndLinksAndClose()
        {
            Enter();
            var shown = Fresh.Run($"click {Kiss}/InfoHolder", "wait 0.1");
            // Each page open is logged to analytics with the page's ID.
            Assert.Contains("Analytics: InfoPageClicked ID=info_kiss", shown);
            Assert.True(IsSet(InfoPage));
            var page = Fresh.Run("show WorldInfoPage");
            Assert.Contains("Headline: \"KISS Selbsthilfe\"", page);
            Assert.Contains("Image0: <texture logo_wide>", page);
            // A link button prints the address it opens instead of leaving the program.
            Assert.Contains("OpenURL: https://kiss.example/", Fresh.Run("click WorldInfoPage/LinksRoot/Link(Clone)"));
            Fresh.Run("click WorldInfoPage/CloseButton");
            Assert.False(IsSet(InfoPage));
            Assert.Equal("", Fresh.Run("show WorldInfoPage").Trim());

            // a page whose file fails to load shows nothing of the page before
            Get<DynamicInformation_Holder>($"{Kiss}/InfoHolder").SetInfoPageJsonFilename("fair/none.json");
            // Opening the page again after its file fails to load must not keep the text of the
            // page shown before.
            Assert.DoesNotContain("KISS", Fresh.Run($"click {Kiss}/InfoHolder", "wait 0.1", "show WorldInfoPage"));
        }

        [Fact]
        public void BoothsAreBuiltFromTheirFiles()
        {
            Enter();
            var kiss = Fresh.Run($"show {Kiss}");
            Assert.Contains("Logo: <texture logo_wide>", kiss);
            // Both staff looks come from the booth's file; the check matches the look up to its
            // end.
            Assert.Contains("Staff1: [character 3,5,2,4,1,6,2,3,1,7,4,2,5,1,3,2,40,30", kiss);
            Assert.Contains("Staff2: [character 7,2,5,1,3,2,6,1,4,2,8,3,1,2,1,3,60,50", kiss);
            var cafe = Fresh.Run($"show {Cafe}");
            // The cafe booth has no second staff member, and its logo image is cleared to
            // transparent.
            Assert.DoesNotContain("Staff2", cafe);
            Assert.Equal(Color.clear, Get<UnityEngine.UI.RawImage>($"{Cafe}/Sign/Logo").color);
            var block = new MaterialPropertyBlock();
            Get<Renderer>($"{Kiss}/Model").GetPropertyBlock(block, 0);
            // Material slot 0 of the booth model gets the third colour of the booth's colour theme
            // through a property block; slot 1 gets none.
            Assert.Equal(((ColorTheme)Private(Get<FairBooth>(Kiss), "_colorTheme")).BoothColors[2], block.GetColor("_Color"));
            Get<Renderer>($"{Kiss}/Model").GetPropertyBlock(block, 1);
            Assert.True(block.isEmpty);
            // A staff member's comment bubble shows 0.6 seconds after the click.
            Fresh.Run($"click {Kiss}/Staff2", "wait 0.6");
            Assert.Contains("Text: \"Frag uns gern nach unseren Gruppen.\"", Fresh.Run($"show {Kiss}/Staff2"));
        }

        [Fact]
        public void BoothRulesTypeColourLogoPlaceholderAndStaffSlots()
        {
            Enter();
            var spawner = Get<FairBoothSpawner>("BoothCafe");
            // The new definition has type 8, a logo file that doesn't exist, an empty look for the
            // first staff member and one comment with StaffID 1.
            spawner.Initialize("{\"BoothTitle\":\"Neu\",\"BoothTypeID\":8,\"BoothColorID\":15,\"BoothLogoURL\":\"Data/fair/none.png\",\"BoothInfoJson\":\"fair/info_cafe.json\"," +
                "\"BoothStaff1Look\":\"\",\"BoothStaff2Look\":\"" + Look + "\",\"StaffComments\":[{\"StaffID\":1,\"Text\":\"Zwei\",\"AudioURL\":\"\"}]}");
            Fresh.Run("wait 0.1");
            var shown = Fresh.Run("show BoothCafe/BoothModel8(Clone)");
            // Initializing again replaces the old model instead of adding a second one.
            Assert.DoesNotContain("BoothModel2", Fresh.Run("show BoothCafe"));
            // A logo that fails to load shows the missingImage texture.
            Assert.Contains("Logo: <texture missingImage>", shown);
            // An empty staff look leaves that slot out entirely.
            Assert.DoesNotContain("Staff1", shown);
            Fresh.Run("click BoothCafe/BoothModel8(Clone)/Staff2", "wait 0.6");
            // The comment with StaffID 1 appears on Staff2, so staff IDs count from zero.
            Assert.Contains("Text: \"Zwei\"", Fresh.Run("show BoothCafe/BoothModel8(Clone)/Staff2"));
            Assert.Contains("ID=info_cafe", Fresh.Run("click BoothCafe/BoothModel8(Clone)/InfoHolder"));
            // The spawner's own mesh is hidden once a booth is spawned.
            Assert.False(Get<MeshRenderer>("BoothCafe").enabled);
        }

        [Fact]
        public void StandeeLoadsItsFileAndLogoAndPicksTheLayoutByShape()
        {
            Fresh.Start("fair");
            // Right after start, before the standee file has loaded, only its busy indicator is
            // shown.
            Assert.Contains("LoadingIndicator/Busy: \"...\"", Fresh.Run("", "show FairStandee"));
            // Once loaded, a tall logo picks the vertical layout and the other layout is left out.
            var shown = Fresh.Run("wait 0.5", "show FairStandee");
            Assert.Contains("StandeeVertical/Canvas/Logo: <texture logo_tall>", shown);
            Assert.DoesNotContain("StandeeHorizontal", shown);
            Assert.DoesNotContain("Busy", shown);

            var standee = Get<FairStandee>("FairStandee");
            // Initialize takes a file path; a wide logo then picks the horizontal layout.
            standee.Initialize(TempFile("standee.json", "{\"LogoURL\":\"Data/fair/logo_wide.png\",\"InfoJson\":\"fair/info_kiss.json\"}"));
            // Reloading shows the busy indicator again until the new file is in.
            Assert.Contains("Busy", Fresh.Run("show FairStandee"));
            shown = Fresh.Run("wait 0.5", "show FairStandee");
            Assert.Contains("StandeeHorizontal/Canvas/Logo: <texture logo_wide>", shown);
            Assert.DoesNotContain("StandeeVertical", shown);
            Assert.Contains("ID=info_kiss", Fresh.Run("click StandeeHorizontal/InfoHolder"));
        }

        [Fact]
        public void NpcsTakeFreeWaitPositionsAndMoveOn()
        {
            UnityEngine.Random.InitState(1); // the first moves are staggered at random; none falls in the first 0.1 s
            Fresh.Start("fair");
            Fresh.Run("wait 0.1");
            // Wait positions are compared by exact Vector3 equality, so an NPC counts only if it
            // stands precisely on one.
            var waits = UnityEngine.Object.FindObjectsOfType<FairNPCWaitPosition>().Select(w => w.transform.position).ToList();
            var npcs = Player.Find("FairNPCManager").GetComponentsInChildren<Character>();
            Assert.Equal(3, npcs.Length);
            // Indexes of NPC positions in the wait list, with -1 dropped, must be three distinct
            // values: each NPC has its own position.
            Assert.Equal(3, npcs.Select(n => waits.IndexOf(n.transform.position)).Where(i => i >= 0).Distinct().Count());
            Assert.Contains(npcs, n => n.GetCurrentLookString() == "2,8,1,6,4,3,1,5,2,4,2,6,3,1,2,0,50,60");
            Assert.Equal("7,2,5,1,3,2,6,1,4,2,8,3,1,2,1,3,60,50", Get<Character>("Guide").GetCurrentLookString());
            var before = npcs.Select(n => n.transform.position).ToArray();
            Fresh.Run("wait 9");
            // After 9 seconds at least one NPC has left its first position.
            Assert.Contains(npcs, n => !before.Contains(n.transform.position));
        }

        [Fact]
        public void ClickingACharacterShowsACommentPlaysItsAudioAndCounts()
        {
            Enter();
            var shown = Fresh.Run("click Guide", "wait 0.6");
            // Each comment click is logged to analytics with the character's ID.
            Assert.Contains("Analytics: CommentClicked ID=npc_1", shown);
            Assert.Contains("CommentBubble/Text: \"Die Bühne ist gleich da vorne.\"", Fresh.Run("show Guide"));
            var audio = (AudioSource)Private(Get<CharacterComment>("Guide"), "_audioSource");
            // The comment's audio plays from a private AudioSource, here with the clip named
            // silence.
            Assert.Equal("silence", audio.clip.name);
            Assert.True(audio.isPlaying);
            var clip = audio.clip;
            Fresh.Run("click Guide", "wait 0.6");
            Assert.True(audio.isPlaying);
            // A second click replaces the clip, and the first one is destroyed; Unity's == reports
            // a destroyed object as null, which Assert.Null would not see.
            Assert.True(clip == null);
            Fresh.Run("wait 5");
            // The comment bubble is gone 5 seconds later.
            Assert.Equal("", Fresh.Run("show Guide/CommentCanvas").Trim());
        }

        [Fact]
        public void MapZoneButtonsWalkThePlayerToTheirNavPoint()
        {
            Enter();
            Fresh.Run("click MapButton");
            Assert.True(IsSet(Map));
            // While the map is open, the player's marker is moved away from its default local
            // position.
            Assert.NotEqual(new Vector3(0, 0, -10), Player.Find("PlayerMarker").transform.localPosition);
            // A zone button closes the map and hides its UI, then walks the player to that zone's
            // nav point.
            Fresh.Run("click ButtonZone03");
            Assert.False(IsSet(Map));
            Assert.Equal("", Fresh.Run("show FairMapUI").Trim());
            Fresh.Run("wait 10");
            Assert.True(Vector3.Distance(Player.Find("zone3").transform.position, Me.transform.position) < 0.2f);
            Fresh.Run("click MapButton", "click CloseMapButton");
            Assert.False(IsSet(Map));
        }

        /// <summary>
        /// Builds one announcement and one info stand named stage whose contents alternate by
        /// index: even entries point to the morning page, odd ones to the afternoon page.
        /// </summary>
        static string Events(DateTime announce, DateTime[] stand) => "{\"AnnouncementEvents\":[" + Event(announce, "\"AudioURL\":\"Data/fair/silence.wav\"") +
            "],\"InfoStandEventsArray\":[{\"InfoScreenName\":\"stage\",\"TimedContents\":[" +
            string.Join(",", stand.Select((t, i) => Event(t, $"\"ContentJSONURL\":\"Data/fair/{(i % 2 == 0 ? "stand_morning" : "stand_afternoon")}.json\""))) + "]}]}";

        /// <summary>
        /// Times are written to the minute; seconds are dropped, and the doubled braces print
        /// single braces.
        /// </summary>
        static string Event(DateTime t, string what) => $"{{\"Year\":{t.Year},\"Month\":{t.Month},\"Day\":{t.Day},\"Hour\":{t.Hour},\"Minute\":{t.Minute},{what}}}";

        /// <summary>
        /// Opens the stage's page, captures what it shows and closes it again, returning the
        /// captured text.
        /// </summary>
        static string Stage() { Fresh.Run("click InfoStandStage", "wait 0.1"); return Fresh.Run("show WorldInfoPage").Also(_ => Fresh.Run("click WorldInfoPage/CloseButton")); }

        /// <summary>
        /// Counts sources playing the silence clip; Unity's bool conversion of the clip skips a
        /// missing or destroyed one.
        /// </summary>
        static int Playing() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(a => a.isPlaying && a.clip && a.clip.name == "silence");

        [Fact]
        public void ScheduledAnnouncementsPlayAndInfoStandsSwitchOnTime()
        {
            var now = DateTime.Now;
            // Rounds up to the next whole minute, or to the one after if fewer than 3 seconds are
            // left: 10:15:20 gives 10:16:00, and 10:15:58 gives 10:17:00, leaving time to set up.
            var next = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddMinutes((now.Second > 56) ? 2 : 1);
            // The morning page is due five minutes before next, and the afternoon page at next.
            var file = TempFile("events.json", Events(next, new[] { next.AddMinutes(-5), next }));
            Enter(() => SceneKit.Set(Get<FairEventSystem>("FairEventSystem"), "EventsJSONURL", file));
            Assert.Contains("Bühne am Vormittag", Stage());
            Assert.Equal(0, Playing());
            // Waits on the real clock while passing a line to the host every 100 ms, so the scene
            // keeps checking the time.
            while (DateTime.Now < next) { System.Threading.Thread.Sleep(100); Fresh.Run(""); }
            Fresh.Run("wait 0.1");
            Assert.Equal(1, Playing());
            // The announcement's clip is destroyed within 1.1 seconds, and the stand has switched
            // to the afternoon page.
            var announcement = UnityEngine.Object.FindObjectsOfType<AudioSource>().Single(a => a.isPlaying).clip;
            Fresh.Run("wait 1.1");
            Assert.True(announcement == null);
            Assert.Contains("Bühne am Nachmittag", Stage());
        }

        [Fact]
        public void ScheduleStartsOnTheLatestDueContentAndSkipsPastAnnouncements()
        {
            // Two minutes in the past, the announcement time is already over when the fair starts.
            var now = DateTime.Now.AddMinutes(-2);
            // By index the pages are morning, afternoon, morning and afternoon, for an hour ahead,
            // an hour ago, three hours ago and two hours ahead.
            var file = TempFile("events.json", Events(now, new[] { now.AddHours(1), now.AddHours(-1), now.AddHours(-3), now.AddHours(2) }));
            Enter(() => SceneKit.Set(Get<FairEventSystem>("FairEventSystem"), "EventsJSONURL", file));
            Fresh.Run("wait 1");
            // An announcement whose time has passed before start is never played.
            Assert.Equal(0, Playing());
            // sorted by time, the last one due is the second entry (an hour ago): the afternoon page
            Assert.Contains("Bühne am Nachmittag", Stage());

            file = TempFile("events.json", Events(now, new[] { now.AddHours(2) }));
            Enter(() => SceneKit.Set(Get<FairEventSystem>("FairEventSystem"), "EventsJSONURL", file));
            // With its only content two hours away, the stand still shows that content's morning
            // page.
            Assert.Contains("Bühne am Vormittag", Stage());
        }

        [Fact]
        public void OptionsHelpAndPrivacyNoticeWorkInTheFair()
        {
            Fresh.Start("fair");
            // Entry 3 opens help from the menu, and entry 4 the privacy notice.
            Fresh.Run("wait 0.1", "click MainMenuEntry(Clone)[3]", "wait 0.2");
            Assert.Contains("Headline: \"Hilfe\"", Fresh.Run("show HelpPanel"));
            Fresh.Run("click HelpPanel/InfoPage/CloseButton", "click MainMenuEntry(Clone)[4]");
            Assert.True(IsSet(VoiceChatStates.PrivacyNotice));
            Fresh.Run("click PrivacyNotice/CloseButton");
            Assert.False(IsSet(VoiceChatStates.PrivacyNotice));

            Enter();
            // Escape with nothing open does not open the options.
            Fresh.Run("key Escape");
            Assert.False(IsSet(Options));
            Fresh.Run("click OptionsButton");
            Assert.True(IsSet(Options));
            var options = Fresh.Run("show OptionsPanel");
            Assert.Contains("BackToMenuButton: [button]", options);
            Assert.Contains("AudioOutputDropdown: [dropdown \"Speakers\" 0/2]", options);
            // The slider's value is saved as MusicVolume once the panel closes.
            Fresh.Run("slide SliderMusic 0.5", "click CloseOptionsButton");
            Assert.False(IsSet(Options));
            Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));

            // back to the main menu, into the fair again, and Exit
            Fresh.Run("click OptionsButton", "click BackToMenuButton", "wait 0.2");
            // The states command prints the set states, here only Mainmenu.
            Assert.Equal("Mainmenu", Fresh.Run("states").Trim());
            Fresh.Run("click MainMenuEntry(Clone)[0]", "click HelpPanel/InfoPage/CloseButton", "wait 0.1");
            Assert.True(IsSet(InGame));
            // Entry 5 ends the program, which the engine reports as HasQuit.
            Fresh.Run("click OptionsButton", "click BackToMenuButton", "wait 0.2", "click MainMenuEntry(Clone)[5]");
            Assert.True(UnityEngine.Hosting.Engine.HasQuit);
        }
    }
}
