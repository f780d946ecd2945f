// The tech test scene: TESTER_Tech with its buttons, two meeting rooms and the Character prefab.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Hosting;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    public static class TechScene
    {
        public static void Register() => Engine.RegisterScene("tech", Build);

        static void Build()
        {
            Shared.Localizer();
            Obj("EventSystem").AddComponent<EventSystem>();
            var characterPrefab = Avatars.CharacterPrefab(Avatars.Theme());
            var rooms = new[] { Avatars.MeetingRoom("MeetingRoom_A", null, false), Avatars.MeetingRoom("MeetingRoom_B", null, false) };

            var canvas = Ui("Canvas", null).AddComponent<Canvas>();
            var ui = Ui("UI", canvas.transform);
            var tester = Add<TESTER_Tech>(Obj("TESTER_Tech"), "_ui", ui, "_rooms", rooms);
            tester._characterPrefab = characterPrefab;
            // ShowUI hangs directly under the canvas, outside the ui object, unlike the buttons
            // that the loop below makes.
            tester._button_showUI = Button("ShowUI", canvas.transform);
            // Every other public Button field of TESTER_Tech gets its own button under ui. The
            // button's name is the field name after its eight-character prefix, with the first
            // letter in upper case, so a field named _button_ping gives a button named Ping.
            foreach (var field in typeof(TESTER_Tech).GetFields().Where(f => f.FieldType == typeof(UnityEngine.UI.Button) && f.Name != "_button_showUI"))
                field.SetValue(tester, Button(char.ToUpper(field.Name[8]) + field.Name.Substring(9), ui.transform));
        }
    }
}
