// The chattool build: scene 0 (the meeting app's menus, started by VoiceChatManager) and the room scenes
// it loads; and the designer test build.
using UnityEngine;
using UnityEngine.Hosting;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    public static class ChatToolScenes
    {
        /// <summary>
        /// Registering the room scenes here lets the chattool build load any meeting room that
        /// RoomSelection asks for, with no separate registration step.
        /// </summary>
        public static void Register()
        {
            Engine.RegisterScene("chattool", Build);
            MeetingUi.RegisterRoomScenes();
        }

        static void Build()
        {
            // Common comes first because every later call hangs its objects on parts.Canvas or
            // takes the theme, character prefab, mixers and click sound from parts.
            var parts = Menus.Common();
            Obj("VoiceChatManager").AddComponent<VoiceChatManager>();
            Menus.MainMenu(parts, MenuType.ChatTool, Menus.PrivacyNotice(parts));
            Menus.Designer(parts, MenuType.ChatTool);
            Menus.Options(parts);
            Menus.Help(parts);
            MeetingUi.Login(parts);
            MeetingUi.RoomSelection(parts);
            MeetingUi.Room(parts, Menus.Popup(parts));
            Menus.Backgrounds(parts);
            var busy = Ui("BusyIndicator", parts.Canvas.transform);
            // The states sit in the ANY list, so the "..." label shows while either login or room
            // joining is in progress.
            Add<StateBasedActivation>(busy, "_gameobjectToActivate", Label("Busy", busy.transform, "...").gameObject,
                "_activateIfANYOfTheseStatesAreSET", new[] { VoiceChatStates.LoginInProgress, VoiceChatStates.JoiningRoom });
            // Runs last because it only scans controls already under the canvas; anything added
            // after it would keep its raw label text.
            Menus.LocalizeLabels(parts);
        }

        /// <summary>The designer test build: TESTER_CharacterDesigner opens the designer at once.</summary>
        public static void RegisterDesigner() => Engine.RegisterScene("designer", () =>
        {
            var parts = Menus.Common();
            Add<TESTER_CharacterDesigner>(Obj("TESTER_CharacterDesigner"), "_characterDesigner", Menus.Designer(parts, MenuType.ChatTool));
            Menus.LocalizeLabels(parts);
        });
    }
}
