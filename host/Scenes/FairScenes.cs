// The fair build (started by FairManager): menus in Fair mode, the player, booths from their files, a
// standee, info holders, an animated interactable, NPCs, the map with its NavPoints, the event schedule;
// and the parts the content preview scenes share with it.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    public static class FairScenes
    {
        public static void Register() => Engine.RegisterScene("fair", Build);

        /// <summary>
        /// Places a new child at x and z in the parent's local space with height 0, so objects
        /// built through it stand on the floor plane.
        /// </summary>
        static GameObject At(string name, Transform parent, float x, float z)
        {
            var go = Obj(name, parent);
            go.transform.localPosition = new Vector3(x, 0, z);
            return go;
        }

        /// <summary>
        /// Each call makes a new material named after its object, so no two clickables share one.
        /// </summary>
        static Material Colorable(string name) => new Material(Shader.Find("KISS/CustomizableColor")) { name = name };

        /// <summary>A world object the pointer can hover (outline off until then) and click.</summary>
        public static GameObject Clickable(string name, Transform parent, float x, float z)
        {
            var go = At(name, parent, x, z);
            // The collider is 1 wide, 1.5 tall and 0.4 deep; centring it at 0.75 puts its bottom
            // at 0.75 - 0.75 = 0, on the ground.
            go.AddComponent<BoxCollider>().Also(c => { c.center = new Vector3(0, 0.75f, 0); c.size = new Vector3(1, 1.5f, 0.4f); });
            go.AddComponent<MeshRenderer>().sharedMaterial = Colorable(name);
            go.AddComponent<EPOOutline.Outlinable>().enabled = false;
            return go;
        }

        /// <summary>
        /// Builds a Clickable and stores page as the holder's _jsonURL; every info holder in the
        /// fair comes from here.
        /// </summary>
        public static DynamicInformation_Holder Holder(string name, Transform parent, float x, float z, string page = "") =>
            Add<DynamicInformation_Holder>(Clickable(name, parent, x, z), "_jsonURL", page);

        /// <summary>
        /// World space places the canvas in the 3D scene rather than on screen.
        /// </summary>
        static GameObject WorldCanvas(string name, Transform parent) =>
            Ui(name, parent).Also(g => g.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace);

        /// <summary>A booth model prefab: model, banner, logo, two staff and an info holder, coloured by the theme.</summary>
        static FairBooth BoothModel(int type, Menus.Parts parts) => Engine.Prefab("BoothModel" + type, root =>
        {
            // All nine types get the same layout and differ only in prefab name; for example, type
            // 3 yields BoothModel3.
            var model = Obj("Model", root.transform);
            model.AddComponent<MeshRenderer>().sharedMaterials = new[] { Colorable("Booth"), new Material(Shader.Find("Standard")) { name = "Floor" } };
            var canvas = WorldCanvas("Sign", root.transform);
            // Staff come from the shared character prefab at x -1 and 1, z -1.5, parented to the
            // booth root.
            Character Staff(string name, float x) => Object.Instantiate(parts.CharacterPrefab, new Vector3(x, 0, -1.5f), Quaternion.identity, root.transform).Also(c => c.name = name);
            Add<FairBooth>(root, "_boothModel", model, "_titleBanner", Label("Banner", canvas.transform), "_logo", Ui("Logo", canvas.transform).AddComponent<RawImage>(),
                "_boothStaff", new[] { Staff("Staff1", -1), Staff("Staff2", 1) }, "_infoHolder", new[] { Holder("InfoHolder", root.transform, 2.5f, -1) },
                "_colorTheme", parts.Theme);
        }).GetComponent<FairBooth>();

        /// <summary>The booth models of BoothTypeID 1 to 9.</summary>
        public static FairBooth[] BoothModels(Menus.Parts parts) => Enumerable.Range(1, 9).Select(type => BoothModel(type, parts)).ToArray();

        public static FairBoothSpawner BoothSpawner(string name, Transform parent, float x, float z, FairBooth[] models, string file = null)
        {
            var go = At(name, parent, x, z);
            go.AddComponent<MeshRenderer>();
            // A null file leaves _boothConfigFile null; otherwise the text that Text returns for
            // that path is stored.
            return Add<FairBoothSpawner>(go, "_boothModelPrefabs", models, "_boothConfigFile", file == null ? null : Text(file));
        }

        /// <summary>The standee: loading indicator, horizontal and vertical stands with logo and info holder.</summary>
        public static FairStandee Standee(Transform parent, float x, float z, string jsonURL)
        {
            var go = At("FairStandee", parent, x, z);
            var loading = Ui("LoadingIndicator", WorldCanvas("Canvas", go.transform).transform, false);
            Label("Busy", loading.transform, "...");
            var standee = go.AddComponent<FairStandee>();
            // Fills three fields per side by suffix: Horizontal sets _standeeHorizontal,
            // _logoHorizontal and _infoHolderHorizontal, each with its own world canvas and
            // holder.
            foreach (var side in new[] { "Horizontal", "Vertical" })
            {
                var stand = Obj("Standee" + side, go.transform, false);
                Set(standee, "_standee" + side, stand, "_logo" + side, Ui("Logo", WorldCanvas("Canvas", stand.transform).transform).AddComponent<RawImage>(),
                    "_infoHolder" + side, Holder("InfoHolder", stand.transform, 0, 0));
            }
            Set(standee, "_loadingIndicator", Add<LoadingIndicator>(loading, "_canvasGroup", loading.AddComponent<CanvasGroup>()), "_jsonURL", jsonURL);
            return standee;
        }

        static void Build()
        {
            var parts = Menus.Common();
            var world = Obj("Fair").transform;
            // The floor collider is 100 by 80 and centred at z 34, so it spans x -50 to 50 and z
            // -6 to 74 with its top at y 0; every position set further down in Build lies inside
            // it.
            Obj("Floor", world).Also(f => f.layer = LayerMask.NameToLayer("Clickable")).AddComponent<BoxCollider>()
                .Also(c => { c.center = new Vector3(0, -0.05f, 34); c.size = new Vector3(100, 0.1f, 80); });

            // The player starts at (0, 0, 8), which is the SpawnPoint handed to FairManager below.
            var player = Object.Instantiate(parts.CharacterPrefab, new Vector3(0, 0, 8), Quaternion.identity);
            player.name = player.tag = "Player";
            player.gameObject.AddComponent<CharacterMouseMovement>();
            var rig = parts.CameraRig;
            Set(rig, "_followTarget", player.transform);
            // The camera sits 6 up and 9 behind the rig, pitched 27 degrees down, while the rig
            // follows the player.
            rig.GetComponentInChildren<Camera>().transform.Also(t => { t.localPosition = new Vector3(0, 6, -9); t.localEulerAngles = new Vector3(27, 0, 0); });

            // the booths root: child 0 holds the sets, each set its spawners
            var booths = Obj("Booths", Obj("BoothsRoot", world).transform);
            var set = Obj("Set1", booths.transform).transform;
            // Range(1, 9) yields 1 to 9, so BoothModel1 sits at index 0 and each index is one less
            // than its type.
            var models = BoothModels(parts);
            BoothSpawner("BoothKiss", set, -10, 25, models, "Data/fair/booth_kiss.json");
            BoothSpawner("BoothCafe", set, 10, 25, models, "Data/fair/booth_cafe.json");
            // _boothsRoot gets BoothsRoot, the parent of Booths, not Booths itself.
            Add<FairManager>(Obj("FairManager"), "_playerCharacter", player, "_playerStartPoint", At("StartPoint", world, 0, 12),
                "_playerSpawnPoint", At("SpawnPoint", world, 0, 8), "_boothsRoot", booths.transform.parent.gameObject, "_cameraRig", rig,
                "_mixerMusic", parts.MusicMixer, "_mixerSound", parts.SoundMixer);

            // The standee's URL goes through DataFile, while the world holder and the help panel
            // get bare relative paths.
            Standee(world, -5, 18, DataFile("Data/fair/standee.json"));
            Holder("InfoHolderKiss", world, 5, 18, "fair/info_kiss.json");
            var wheel = Clickable("FortuneWheel", world, -20, 40);
            Obj("Wheel", wheel.transform).AddComponent<Animator>();
            // The trigger sits on the clickable wheel and the Animator on its child; the clip is
            // made in code with length 2.
            Add<TriggerAction_PlayAnimation>(wheel, "_animationClip", new AnimationClip { name = "Spin", length = 2 });

            // The wait spots alternate between two rows: x = i * 8 - 20 gives -20, -12, -4, 4, 12,
            // 20, and z = 30 + (i % 2) * 12 gives 30, 42, 30, 42, 30, 42.
            var waits = Enumerable.Range(0, 6).Select(i => At("WaitPosition" + i, world, i * 8 - 20, 30 + i % 2 * 12).AddComponent<FairNPCWaitPosition>()).ToArray();
            // Three NPCs share these six spots, waiting 8 on average with a variation of 4.
            Add<FairNPCManager>(Obj("FairNPCManager", world), "NumberOfNPCs", 3, "NPCCharacterPrefab", parts.CharacterPrefab, "WaitPositions", waits,
                "AverageWaitTime", 8f, "WaitTimeVariation", 4f, "_npcConfigJsons", new[] { Text("Data/fair/npc_1.json"), Text("Data/fair/npc_2.json") });
            var guide = Object.Instantiate(parts.CharacterPrefab, new Vector3(3, 0, 14), Quaternion.identity);
            guide.name = "Guide";
            // The guide is its own FairNPC, with _npc pointing at its own Character, and it reuses
            // npc_1.
            Add<FairNPC>(guide.gameObject, "_npc", guide, "_npcConfigFile", Text("Data/fair/npc_1.json"));

            var events = Obj("FairEventSystem").AddComponent<FairEventSystem>();
            var announcer = ScriptableObject.CreateInstance<CALMENO.SimpleAudioClip>().Also(c => { c.name = "Announcer"; c.OutputMixer = new UnityEngine.Audio.AudioMixerGroup(parts.SoundMixer); });
            // The element type of InfoStands is read by reflection, so one stand is built without
            // naming its type: Name is stage, and WorldObject is a holder at x 15, z 14.
            Set(events, "EventsJSONURL", DataFile("Data/fair/events.json"), "AudioClipSettingsForAnnouncer", announcer,
                "InfoStands", ArrayFor(events, "InfoStands", Make(Field(typeof(FairEventSystem), "InfoStands").FieldType.GetElementType(),
                    "Name", "stage", "WorldObject", Holder("InfoStandStage", world, 15, 14))));

            var navPoints = Obj("NavPoints", world).transform;
            var ids = new[] { "zone1", "zone2", "zone3", "zone4", "zone5", "zone6", "fortune", "kiss", "cinema", "stage", "meeting" };
            // The six zones form a row at z 32 with x = i * 16 - 40, running from -40 to 40; the
            // other five sit at z 60 with x = i * 14 - 110, so fortune lands at -26 and meeting at
            // 30.
            for (int i = 0; i < ids.Length; i++)
                At(ids[i], navPoints, i < 6 ? i * 16 - 40 : i * 14 - 110, i < 6 ? 32 : 60).AddComponent<NavPoint>().NavPointID = ids[i];
            Obj("WorldInteractionManager").AddComponent<WorldInteractionManager>();
            Obj("VivoxVoiceManager").AddComponent<VivoxVoiceManager>();

            Menus.InfoPage(parts.Canvas.transform).name = "WorldInfoPage";
            Menus.MainMenu(parts, MenuType.Fair, Menus.PrivacyNotice(parts));
            Menus.Designer(parts, MenuType.Fair);
            Menus.Options(parts);
            // Replaces the help.json default that Help sets with the fair's own file.
            Set(Menus.Help(parts), "_helpJsonURL", "fair/help.json");

            // the in-game buttons sit in the top right corner, clear of the world under the pointer
            var controls = Ui("FairControls", parts.Canvas.transform);
            controls.transform.localPosition = new Vector3(860, 480);
            var controlUi = Ui("FairControlUI", controls.transform, false);
            Add<FairControlUI>(controlUi, "_optionsButton", Menus.SoundButton(parts, "OptionsButton", controlUi.transform),
                "_mapButton", Menus.SoundButton(parts, "MapButton", controlUi.transform));
            // InGame is the only state in the ALL list, so the buttons show only while that state
            // is set.
            Add<StateBasedActivation>(controls, "_gameobjectToActivate", controlUi, "_activateIfALLOfTheseStatesAreSET", new[] { VoiceChatStates.InGame });
            var map = Ui("FairMapUI", parts.Canvas.transform);
            Wire(Add<FairMapUI>(map, "_closeMapButton", Menus.SoundButton(parts, "CloseMapButton", map.transform)));
            Menus.LocalizeLabels(parts);
        }
    }
}
