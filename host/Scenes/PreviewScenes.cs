// The content preview builds (booth, standee, npc): CommandLineParser shows the file named as the first
// argument on its one reference; the booth scene also holds TEST_FairBooth with its own booth file. A
// camera, the world input and an info page let the preview's holders and characters be clicked.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Hosting;
using static Host.SceneKit;

namespace Host
{
    public static class PreviewScenes
    {
        public static void RegisterBooth() => Engine.RegisterScene("booth", () =>
        {
            var parts = Common();
            var models = FairScenes.BoothModels(parts);
            Add<CommandLineParser>(Obj("CommandLineParser"), "_booth", FairScenes.BoothSpawner("Booth", null, 0, 0, models));
            Add<TEST_FairBooth>(Obj("TEST_FairBooth"), "_boothSpawner", FairScenes.BoothSpawner("TestBooth", null, 8, 0, models, "Data/fair/booth_cafe.json"));
        });

        public static void RegisterStandee() => Engine.RegisterScene("standee", () =>
        {
            Common();
            Add<CommandLineParser>(Obj("CommandLineParser"), "_standee", FairScenes.Standee(null, 0, 0, ""));
        });

        public static void RegisterNpc() => Engine.RegisterScene("npc", () =>
        {
            var npc = Object.Instantiate(Common().CharacterPrefab, Vector3.zero, Quaternion.identity);
            npc.name = "NPC";
            Add<CommandLineParser>(Obj("CommandLineParser"), "_npc", npc);
        });

        static Menus.Parts Common()
        {
            Obj("EventSystem").AddComponent<EventSystem>();
            var camera = Obj("Camera").AddComponent<Camera>();
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 2, -8);
            Obj("WorldInteractionManager").AddComponent<WorldInteractionManager>();
            var canvas = Ui("Canvas", null).AddComponent<Canvas>();
            Menus.InfoPage(canvas.transform);
            var theme = Avatars.Theme();
            return new Menus.Parts { Canvas = canvas, Theme = theme, CharacterPrefab = Avatars.CharacterPrefab(theme) };
        }
    }
}
