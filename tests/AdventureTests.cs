/*
 * Drives the adventure scene through Fresh, which starts the program and runs text commands, and
 * checks the returned "show" text, the Unity objects found through Player, and the voice-chat
 * state flags. Each test starts with its own Fresh.Start, and some restart within the test.
 * Commands run in the order given in one Run call, so a "wait" placed before a "show" lets timed
 * motion settle before the text is read. StartWithPrefs writes screen settings, then restarts with
 * those settings kept, so the display checks see them applied at startup. The tests cover the main
 * menu, the city train, portals, billboards, path followers, display setup and the debug log.
 */
using System.Linq;
using CALMENO;
using Host;
using UnityEngine;
using UnityEngine.UI;
using VoiceChatRoom;
using Xunit;

namespace Tests
{
    public class AdventureTests
    {
        /// <summary>
        /// Index 0 of the menu entries; the tests expect it to be labelled "Spiel starten" once a
        /// profile exists.
        /// </summary>
        const string StartGame = "MainMenuEntry(Clone)[0]";

        /// <summary>
        /// Reads the shared static state machine, so its answer reflects whichever scene Fresh last
        /// started.
        /// </summary>
        static bool IsSet(VoiceChatStates state) => MultiStateMachine<VoiceChatStates>.IsStateSet(state);

        static void StartWithPrefs(params (string key, object value)[] prefs)
        {
            Fresh.Start("adventure");
            // Only int and string values are handled: an int goes to SetInt, and anything else is
            // cast to string, so any other type throws InvalidCastException.
            foreach (var (key, value) in prefs)
                if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetString(key, (string)value);
            PlayerPrefs.Save();
            // The second start keeps the prefs just saved, so the resolution and fullscreen values
            // are there from the first frame.
            Fresh.Start("adventure", keepPrefs: true);
            Fresh.Run("wait 0.1");
        }

        static Vector3 Position(string path) => Player.Find(path).transform.position;

        [Fact]
        public void AdventureMenuStartsTheGame()
        {
            Fresh.Start("adventure");
            // Before any profile exists, the start entry is expected to be shown but disabled.
            Assert.Contains($"{StartGame}: [button] (disabled)", Fresh.Run("wait 0.1", "show MainMenu"));
            Assert.True(IsSet(VoiceChatStates.Mainmenu));

            // a new profile designs its avatar first
            Fresh.Run("click MainMenuEntry(Clone)[1]", "wait 1", "type NameInputField Anna", "click AcceptButton", "wait 0.5");
            var shown = Fresh.Run("show MainMenu");
            Assert.Contains($"{StartGame}/Label: \"Spiel starten\"", shown);
            Assert.Contains("Logo: <sprite logo_adventure>", shown);
            Fresh.Run($"click {StartGame}");
            Assert.True(IsSet(VoiceChatStates.InGame));
            Assert.False(IsSet(VoiceChatStates.Mainmenu));
            // Once the game is entered, the main menu is expected to show nothing at all.
            Assert.Equal("", Fresh.Run("show MainMenu").Trim());

            Fresh.Start("adventure");
            // A fresh start, where entry 4 is expected to quit the program, and Engine.HasQuit
            // records that.
            Fresh.Run("wait 0.1", "click MainMenuEntry(Clone)[4]");
            Assert.True(UnityEngine.Hosting.Engine.HasQuit);
        }

        [Fact]
        public void CityTrainShowsItsDestinationOpensAndClosesDoorsAndSwitchesToNight()
        {
            Fresh.Start("adventure");
            var shown = Fresh.Run("wait 0.1", "show CityTrain");
            // The door text gives two angles per side, left pair before the bar and right pair
            // after it; 0 0 means closed.
            Assert.Contains("CityTrain: [train doors 0 0 | 0 0]", shown);
            Assert.Contains("DisplayFront: \"Hauptbahnhof\"", shown);
            // The 1.3 s wait lets the door swing reach 90/-90 before the angles are read.
            Fresh.Run("call CityTrain CityTrain.OpenDoors_LeftSide", "call CityTrain CityTrain.SetDestination Zoo", "wait 1.3");
            shown = Fresh.Run("show CityTrain");
            Assert.Contains("CityTrain: [train doors 90 -90 | 0 0]", shown);
            Assert.Contains("DisplayBack: \"Zoo\"", shown);
            Fresh.Run("call CityTrain CityTrain.CloseDoors_LeftSide", "call CityTrain CityTrain.OpenDoors_RightSide", "call CityTrain CityTrain.SetNightMode true", "wait 1.3");
            // Night mode is shown as a suffix on the same door line, and the day lights are
            // expected off.
            Assert.Contains("CityTrain: [train doors 0 0 | 90 -90, night]", Fresh.Run("show CityTrain"));
            Assert.False(Player.Find("DayLights").activeSelf);
        }

        [Fact]
        public void BusStopPortalsBillboardsAndPathFollowersWork()
        {
            Fresh.Start("adventure");
            var shown = Fresh.Run("wait 0.1", "show Busstop");
            Assert.Contains("SignNorth: \"Altstadt\"", shown);
            Assert.Contains("SignSouth: \"Altstadt\"", shown);

            // Clicking a portal raises its glow from 1.00 to 3.00 and shows its label; clicking
            // another portal swaps the two.
            shown = Fresh.Run("click PortalPark", "wait 0.5", "show City");
            Assert.Contains("PortalPark: [portal glow 3.00]", shown);
            Assert.Contains("PortalPark/PortalCanvas/Label: \"Park\"", shown);
            Assert.Contains("PortalHarbour: [portal glow 1.00]", shown);
            shown = Fresh.Run("click PortalHarbour", "wait 0.5", "show City");
            Assert.Contains("PortalHarbour: [portal glow 3.00]", shown);
            Assert.Contains("PortalPark: [portal glow 1.00]", shown);
            Assert.DoesNotContain("\"Park\"", shown);
            // Moving the mouse to the corner is expected to drop both portals back to 1.00 and
            // hide the label.
            shown = Fresh.Run("mouse 0 0", "wait 0.5", "show City");
            Assert.Contains("PortalHarbour: [portal glow 1.00]", shown);
            Assert.Contains("PortalPark: [portal glow 1.00]", shown);
            Assert.DoesNotContain("\"Park\"", shown);

            var camera = Camera.main.transform.position;
            var billboard = Player.Find("BillboardCinema").transform;
            // The billboard must face the camera: its forward vector equals the normalised
            // direction to the camera within 0.01.
            Assert.True(Vector3.Distance((camera - billboard.position).normalized, billboard.forward) < 0.01f);
            Assert.Contains("Bus: [at (", shown);
            var bus = Position("Bus");
            Fresh.Run("wait 1");
            // The bus is expected to move exactly 4 units along x in one second; at that speed 12
            // s gives the 48 m in PathFollowersLoopOrRunBackAtTheEnd.
            Assert.True(Vector3.Distance(bus + new Vector3(4, 0, 0), Position("Bus")) < 0.01f);
            Assert.Equal(2, Object.FindObjectsOfType<PathCreation.Examples.PathFollower>().Length);
            Assert.Contains("Car(Clone)[1]: [at (4.00, 0.00, 1", Fresh.Run("show"));
            Assert.NotNull(Player.Find("SpawnPoint1/CarPath(Clone)"));
        }

        [Fact]
        public void DisplayAndDevelopmentAidsWork()
        {
            // 1280x720 is 16:9, so the camera is expected to fill the whole view, rect (0, 0, 1,
            // 1).
            StartWithPrefs(("Fullscreen", 0), ("Resolution_Width", 1280), ("Resolution_Height", 720));
            Assert.Equal(1280, Screen.width);
            Assert.False(Screen.fullScreen);
            Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);

            Screen.SetResolution(1024, 768, false);
            Fresh.Run("wait 1");
            // At 1024x768 a 16:9 picture is 1024 × 9/16 = 576 pixels high, and 576/768 = 0.75; the
            // rest of the height, 0.25, is split evenly, so y = 0.125.
            Assert.Equal(0.125f, Camera.main.rect.y, 3);
            Assert.Equal(0.75f, Camera.main.rect.height, 3);
            Assert.True(Player.Find("GameView").GetComponent<AspectRatioFitter>().enabled);

            var shown = Fresh.Run("show");
            // The frame time is expected to begin with 16., as 1000/60 ≈ 16.7 ms at the 60 fps
            // shown after it.
            Assert.Contains("Develop: [gui \"16.", shown);
            Assert.Contains("(60 fps)\"] [gui \"START MAINMENU (Adventure)\\n\"]", shown);
            // The info panel starts hidden, and ToggleUIButton is expected to show it.
            Assert.DoesNotContain("DevelopInfo", shown);
            Assert.Contains("DevelopInfo: \"Develop\"", Fresh.Run("click ToggleUIButton", "show"));
            Assert.Equal(-0.5f, Resources.Load<Texture2D>("city").mipMapBias);
        }

        [Fact]
        public void TrainDoorsIgnoreRepeatedCallsAndDayObjectsReturn()
        {
            Fresh.Start("adventure");
            // Closing doors that are already closed must leave them at 0 0.
            Fresh.Run("call CityTrain CityTrain.CloseDoors_RightSide", "wait 0.5");
            Assert.Contains("[train doors 0 0 | 0 0]", Fresh.Run("show CityTrain"));
            // A second open call after the doors are open must not turn them past 90/-90.
            Fresh.Run("call CityTrain CityTrain.OpenDoors_RightSide", "wait 0.6", "call CityTrain CityTrain.OpenDoors_RightSide", "wait 0.6");
            Assert.Contains("[train doors 0 0 | 90 -90]", Fresh.Run("show CityTrain"));
            // Turning night mode on and straight off must restore the day lights and leave the
            // night lights off.
            Fresh.Run("call CityTrain CityTrain.SetNightMode true", "call CityTrain CityTrain.SetNightMode false");
            Assert.True(Player.Find("DayLights").activeSelf);
            Assert.False(Player.Find("NightLights").activeSelf);
        }

        [Fact]
        public void DisplayInitializerKeepsTheScreenWhenNothingIsSavedAndUsesBorderlessFullscreen()
        {
            Fresh.Start("adventure");
            // With no saved screen prefs, the startup screen of 1920 wide and fullscreen stays as
            // it is.
            Assert.Equal(1920, Screen.width);
            Assert.True(Screen.fullScreen);
            StartWithPrefs(("Fullscreen", 1), ("Resolution_Width", 1600), ("Resolution_Height", 900));
            Assert.Equal(900, Screen.height);
            // A saved Fullscreen of 1 is expected to give the borderless FullScreenWindow mode,
            // not exclusive fullscreen.
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        }

        [Fact]
        public void DebugLoggerKeepsTheNewestLines()
        {
            Fresh.Start("adventure");
            Fresh.Run("wait 0.1");
            // Nine lines are logged; only the newest eight, 2 to 9, are expected in the panel,
            // each ending with \n.
            for (int i = 1; i <= 9; i++) Debug.Log("line " + i);
            var shown = Fresh.Run("wait 0.1", "show Develop");
            Assert.Contains("[gui \"line 2\\nline 3\\nline 4\\nline 5\\nline 6\\nline 7\\nline 8\\nline 9\\n\"]", shown);
        }

        [Fact]
        public void PathFollowersLoopOrRunBackAtTheEnd()
        {
            Fresh.Start("adventure");
            Fresh.Run("wait 12");
            // 720 frames: the bus has gone 48 of its 30 m loop, the gull 24 of its 20 m path and back.
            Assert.True(Vector3.Distance(new Vector3(8, 0, 15), Position("Bus")) < 0.01f);
            // 24 m on a 20 m path reaches the end after 20 m and comes 4 m back; at that point the
            // gull is expected to face +x.
            Assert.True(Vector3.Distance(new Vector3(0, 8, 26), Position("Gull")) < 0.01f);
            Assert.True(Vector3.Distance(Vector3.right, Player.Find("Gull").transform.forward) < 0.01f);
        }
    }
}
