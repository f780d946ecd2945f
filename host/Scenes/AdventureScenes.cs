// The adventure build: TESTER_MainMenu starts the Adventure menu and its avatar designer in front of the city (train, bus stop, area
// portals, billboards, path followers) and the display and development aids.
using System.Linq;
using PathCreation;
using PathCreation.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builds the "adventure" scene by name for Engine.
    /// </summary>
    public static class AdventureScenes
    {
        public static void Register() => Engine.RegisterScene("adventure", Build);

        /// <summary>
        /// LocalizeLabels scans the canvas only once, when it is called. The menus are created
        /// before that call. City and Aids are built after it, so their texts are not looked up.
        /// </summary>
        static void Build()
        {
            Obj("DisplayInitializer").AddComponent<DisplayInitializer>();
            var parts = Menus.Common();
            // No privacy notice is passed. The Adventure entry list has no PrivacySettings entry
            // that would open one.
            Add<TESTER_MainMenu>(Obj("TESTER_MainMenu"), "_mainMenu", Menus.MainMenu(parts, MenuType.Adventure, null));
            Menus.Designer(parts, MenuType.Adventure);
            Menus.Options(parts);
            Menus.Help(parts);
            Menus.Backgrounds(parts);
            Menus.LocalizeLabels(parts);
            // This is the Camera under the rig that Common created. The billboards in City and the
            // aids both use it.
            var camera = parts.CameraRig.GetComponentInChildren<Camera>();
            City(camera.transform);
            Aids(parts, camera);
        }

        static TextMeshPro Sign(string name, Transform parent) => Obj(name, parent).AddComponent<TextMeshPro>();

        static GameObject Box(string name, Vector3 position, Transform parent = null) =>
            Obj(name, parent).Also(g => { g.transform.localPosition = position; g.AddComponent<BoxCollider>(); });

        static PathCreator Path(GameObject go, params Vector3[] points) => Add<PathCreator>(go, "_points", points);

        static void City(Transform camera)
        {
            var city = Obj("City").transform;
            var train = Obj("CityTrain", city);
            // The odd indices (DoorLeft2, DoorRight2) are Reversed. The first two names become the
            // left doors and the last two the right doors, so this name order decides both.
            var doors = new[] { "DoorLeft1", "DoorLeft2", "DoorRight1", "DoorRight2" }
                .Select((n, i) => new CityTrain.TrainDoorTransform { DoorTransform = Obj(n, train.transform).transform, Reversed = i % 2 == 1 }).ToArray();
            // The close curve is linear, from 0 at time 0 to 1 at time 1. The night lights start
            // inactive and the day lights start active.
            Add<CityTrain>(train, "_destinationString", "Hauptbahnhof", "_closeCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
                "_destinationDisplays", new[] { Sign("DisplayFront", train.transform), Sign("DisplayBack", train.transform) },
                "_doorTransforms_Left", doors.Take(2).ToArray(), "_doorTransforms_Right", doors.Skip(2).ToArray(),
                "_TrainNightObjects", new[] { Obj("NightLights", train.transform, false) }, "_TrainDayObjects", new[] { Obj("DayLights", train.transform) });

            var stop = Obj("Busstop", city);
            stop.AddComponent<DrawGizmo_Dimensions>()._bounds = new Bounds(Vector3.up, new Vector3(2, 2, 1));
            var busstop = Add<Busstop>(stop, "_destination", "Altstadt", "_destinationTexts", new[] { Sign("SignNorth", stop.transform), Sign("SignSouth", stop.transform) });
            // Unity calls OnValidate only in the editor, so it is invoked here after the fields
            // are set. Busstop must keep a parameterless non-public instance OnValidate. Otherwise
            // GetMethod returns null and Invoke throws.
            typeof(Busstop).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(busstop, null);

            Add<AreaPortalController>(Obj("AreaPortals", city), "_mouseOverIntensity", 3f, "_mouseOverFadeSpeed", 0.3f);
            foreach (var (name, label, x) in new[] { ("PortalHarbour", "Hafen", -3f), ("PortalPark", "Park", 3f) })
            {
                var portal = Box(name, new Vector3(x, 0, 10), city);
                // Assigning a tag that is not defined in the project throws, so "AreaPortal" must
                // exist there.
                portal.tag = "AreaPortal";
                // Each portal gets its own material instance, so setting _Intensity on one portal
                // leaves the other unchanged.
                portal.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("City/Portal")).Also(m => m.SetFloat("_Intensity", 1f));
                var canvas = Ui("PortalCanvas", portal.transform).AddComponent<Canvas>();
                // The label canvas starts disabled.
                canvas.enabled = false;
                Label("Label", canvas.transform, label);
            }

            foreach (var (name, x) in new[] { ("BillboardCinema", -6f), ("BillboardMuseum", 6f) })
                Add<Flatten>(Box(name, new Vector3(x, 2, 20), city), "_camera", camera);

            var busPath = Path(Obj("BusPath", city), new Vector3(-10, 0, 15), new Vector3(10, 0, 15), new Vector3(10, 0, 25));
            Add<PathFollowerPlus>(Obj("Bus", city), "PathFollow", busPath, "speed", 4f);
            // The gull follows GullPath and uses a parallel path 5 units along x as its target. It
            // turns back at each end.
            Add<PathFollowerPlus>(Obj("Gull", city), "PathFollow", Path(Obj("GullPath", city), new Vector3(0, 8, 10), new Vector3(0, 8, 30)),
                "PathTarget", Path(Obj("GullTargetPath", city), new Vector3(5, 8, 10), new Vector3(5, 8, 30)), "speed", 2f, "endOfPathInstruction", EndOfPathInstruction.Reverse);

            // The car path runs 10 units along z from the prefab's origin.
            var pathPrefab = Engine.Prefab("CarPath", go => Path(go, Vector3.zero, new Vector3(0, 0, 10)));
            var carPrefab = Engine.Prefab("Car", go => go.AddComponent<PathFollower>());
            var spawns = Enumerable.Range(0, 2).Select(i => Obj("SpawnPoint" + i, city).Also(g => g.AddComponent<DrawGizmo_Position>()).transform).ToArray();
            // SpawnPoint0 stays at the city origin. Only SpawnPoint1 is moved.
            spawns[1].localPosition = new Vector3(4, 0, 12);
            Add<PathSpawner>(Obj("PathSpawner", city), "pathPrefab", pathPrefab.GetComponent<PathCreator>(), "followerPrefab", carPrefab.GetComponent<PathFollower>(), "spawnPoints", spawns);
        }

        /// <summary>The display and development aids: letterboxing, FPS counter, log overlay, develop panel, mipmap bias.</summary>
        static void Aids(Menus.Parts parts, Camera camera)
        {
            // Both the camera and the GameView carry a ResolutionChangeHandler.
            camera.gameObject.AddComponent<ResolutionChangeHandler>();
            var view = Ui("GameView", parts.Canvas.transform);
            view.AddComponent<AspectRatioFitter>();
            view.AddComponent<ResolutionChangeHandler>();

            var develop = Obj("Develop");
            Add<FPSCounter>(develop, "ShowFPSCounter", true);
            develop.AddComponent<DebugLogger>();
            // Resources.Load returns null when there is no "city" texture, which leaves a null
            // entry in the list.
            Add<MipMapBiasAdjusterS>(develop, "_allTexturesOnStart", true, "_target", -0.5f, "_texturesToAdjust", new Texture[] { Resources.Load<Texture2D>("city") });
            var panel = Ui("DevelopPanel", parts.Canvas.transform).AddComponent<CanvasGroup>();
            Label("DevelopInfo", panel.transform, "Develop");
            var toggle = Add<Toggle>(Ui("ToggleUIButton", parts.Canvas.transform).Also(g => g.AddComponent<Image>()));
            toggle.isOn = true;
            Add<DevelopUI>(develop, "_toggleUIButton", toggle, "_canvas", panel);
        }
    }
}
