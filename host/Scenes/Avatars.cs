// The avatar parts the scenes share: the colour theme, the Character prefab with all its parts, and a
// meeting room, built as the Unity scene and prefab files would hold them.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    public static class Avatars
    {
        /// <summary>
        /// Red rises and blue falls with the index, and the second argument goes into green. For
        /// example, entry 4 of 16 is (0.25, 0.7, 0.75). Red never reaches 1, because the last entry
        /// is 15/16. A count of 0 gives an empty array. The float cast prevents integer division,
        /// which would make every i/count equal 0.
        /// </summary>
        static Color[] Palette(int count, float saturation) =>
            Enumerable.Range(0, count).Select(i => new Color((float)i / count, saturation, 1f - (float)i / count)).ToArray();

        public static ColorTheme Theme()
        {
            // This is created at run time and is not saved as an asset.
            var theme = ScriptableObject.CreateInstance<ColorTheme>();
            theme.name = "ColorTheme";
            theme.White = Color.white;
            theme.LightGrey = new Color(0.8f, 0.8f, 0.8f);
            theme.MediumGrey = Color.gray;
            theme.DarkBlue = new Color(0.1f, 0.2f, 0.4f);
            theme.Green = Color.green;
            theme.Red = Color.red;
            theme.Yellow = Color.yellow;
            theme.BoothColors = Palette(16, 0.7f);
            // Multiplying a Color by a float scales alpha as well. Color2 is therefore 80% of
            // Color1 in every channel, so an alpha of 1 becomes 0.8. The tone counts come from
            // CharacterLook, so each tone index has exactly one entry.
            theme.ClothingColors = Palette(CharacterLook.AMOUNT_OF_CLOTHESTONES, 0.5f).Select(c => new ColorTheme.ColorDouble { Color1 = c, Color2 = c * 0.8f }).ToArray();
            theme.GlassesColors = Palette(CharacterLook.AMOUNT_OF_GLASSESTONES, 0.2f);
            theme.SkinTones = Palette(CharacterLook.AMOUNT_OF_SKINTONES, 0.6f);
            theme.HairTones = Palette(CharacterLook.AMOUNT_OF_HAIRTONES, 0.3f);
            return theme;
        }

        static GameObject Part(string name, Transform parent)
        {
            var go = Obj(name, parent);
            // Each part gets its own material, named after the part and using the shader
            // "Character/<part name>".
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Character/" + name)) { name = name };
            return go;
        }

        static AnimationClip Clip(string name, float length) => new AnimationClip { name = name, length = length };

        /// <summary>The Character prefab: navigation, look parts, animation, clips, comment bubble and sounds.</summary>
        public static Character CharacterPrefab(ColorTheme theme) => Engine.Prefab("Character", root =>
        {
            // A centre at y 1 with height 2 makes the box span y 0 to 2, standing on the root's
            // origin.
            root.AddComponent<BoxCollider>().Also(c => { c.center = new Vector3(0, 1, 0); c.size = new Vector3(0.8f, 2, 0.8f); });
            var model = Obj("Model", root.transform);
            var spine = Obj("Spine", model.transform);
            var head = Obj("HeadRoot", spine.transform);
            var headScale = Obj("HeadScale", head.transform);
            // Face and hair parts are parented under HeadScale so they follow the head's scale.
            // Body parts and skin sit under Spine.
            GameObject P(string name) => Part(name, headScale.transform);
            GameObject B(string name) => Part(name, spine.transform);
            GameObject upper = B("ClothingUpper"), lower = B("ClothingLower"), shoes = B("Shoes"), skin = B("Skin");
            GameObject eyes = P("Eyes"), feature = P("Feature"), glasses = P("Glasses"), mouth = P("Mouth"), nose = P("Nose");
            GameObject beard = P("Beard"), eyebrows = P("Eyebrows"), hair = P("Hair");

            // The _bodyparts, _faceparts and _hairparts arrays hold the same objects as the single
            // fields. Skin is in none of the arrays.
            var look = Add<CharacterLook>(model, "_colorTheme", theme,
                "_bodypart_ClothingUpper", upper, "_bodypart_ClothingLower", lower, "_bodypart_Shoes", shoes,
                "_bodyparts", new[] { upper, lower, shoes },
                "_facepart_eyes", eyes, "_facepart_feature", feature, "_facepart_glasses", glasses, "_facepart_mouth", mouth, "_facepart_nose", nose,
                "_faceparts", new[] { eyes, feature, glasses, mouth, nose },
                "_hairpart_beard", beard, "_hairpart_eyebrows", eyebrows, "_hairpart_hair", hair, "_hairparts", new[] { beard, eyebrows, hair },
                "_skin", skin, "_headRoot", head.transform, "_headScale", headScale.transform);
            var animation = Add<CharacterAnimation>(model, "_breatheBone_Spine", spine.transform, "_breatheBone_Neck", Obj("Neck", spine.transform).transform,
                "_breatheBone_ArmL", Obj("ArmL", spine.transform).transform, "_breatheBone_ArmR", Obj("ArmR", spine.transform).transform, "_facepart_eyes", eyes);
            var clips = model.AddComponent<CharacterClips>();
            // GetFields() returns the public fields, so every public field of CharacterClips must
            // accept an AnimationClip, or SetValue throws. Fields named Idle… or Walk get length
            // 1; all others get 2.
            foreach (var field in typeof(CharacterClips).GetFields())
                field.SetValue(clips, Clip(field.Name, field.Name.StartsWith("Idle") || field.Name == "Walk" ? 1f : 2f));

            var canvas = Ui("CommentCanvas", root.transform).AddComponent<Canvas>();
            var bubble = Ui("CommentBubble", canvas.transform);
            var commentAudio = root.AddComponent<AudioSource>();
            // The mic indicator is created inactive under the comment canvas.
            var comment = Add<CharacterComment>(root, "_audioSource", commentAudio, "_commentBubble", bubble,
                "_commentBubbleTransform", bubble.transform, "_commentBubbleCanvasGroup", bubble.AddComponent<CanvasGroup>(),
                "_commentBubbleText", Label("Text", bubble.transform), "_bubbleTip", Ui("Tip", bubble.transform).transform,
                "_micIndicator", Ui("Mic", canvas.transform, false).Also(m => m.AddComponent<Image>().sprite = Resources.Load<Sprite>("mic")));
            // CharacterSounds gets a second AudioSource, separate from the one used by the
            // comment.
            Add<CharacterSounds>(root, "_audioSource", root.AddComponent<AudioSource>());
            Add<Character>(root, "_look", look, "_animation", animation, "_clips", clips, "_comment", comment, "_model", model.transform);
        }).GetComponent<Character>();

        /// <summary>A meeting room: camera rig, spawn point, paintings, whiteboard, room, 15 chairs and 15 stand positions.</summary>
        public static MeetingRoom MeetingRoom(string name, Transform parent, bool active)
        {
            var go = Obj(name, parent, active);
            var rig = Obj("CameraRig", go.transform);
            // The rig starts at the same point given below as _cameraStartPos.
            rig.transform.localPosition = new Vector3(0, 1.5f, -10);
            var camera = Obj("Camera", rig.transform).AddComponent<Camera>();
            // Camera.main finds a camera by the MainCamera tag.
            camera.tag = "MainCamera";
            var cameraRig = Add<CameraRig>(rig, "_camera", camera);
            var room = Obj("Room", go.transform);
            // NameToLayer returns -1 when "Clickable" is not a defined layer, and -1 is not a
            // valid layer value. The floor is 30 by 20.
            Obj("Floor", room.transform).Also(f => f.layer = LayerMask.NameToLayer("Clickable")).AddComponent<BoxCollider>().Also(c => c.size = new Vector3(30, 0.1f, 20));
            var board = Obj("Whiteboard", room.transform);
            var boardCanvas = Ui("Canvas", board.transform).AddComponent<Canvas>().Also(c => c.renderMode = RenderMode.WorldSpace);
            var whiteboard = Add<Whiteboard>(board, "_headline", Label("Headline", boardCanvas.transform));
            GameObject painting = Ui("Painting", room.transform), additional = Ui("PaintingAdditional", room.transform);
            // 15 steps of 24° make exactly 360°. For example, index 0 sits at (radius, 0, 0) and
            // index 5 at 120°. The first eight face yaw 0 and the last seven face yaw 180.
            Transform[] Positions(string kind, float radius) => Enumerable.Range(0, 15).Select(i =>
            {
                var t = Obj($"{kind}{i}", room.transform).transform;
                t.localPosition = new Vector3(radius * Mathf.Cos(i * 24 * Mathf.Deg2Rad), 0, radius * Mathf.Sin(i * 24 * Mathf.Deg2Rad));
                t.localEulerAngles = new Vector3(0, i < 8 ? 0 : 180, 0);
                return t;
            }).ToArray();
            // The Spawnpoint is left at the room's origin.
            var meetingRoom = Add<MeetingRoom>(go, "_cameraRig", cameraRig, "_spawnpoint", Obj("Spawnpoint", room.transform).transform,
                "_painting", painting, "_painting_additional", additional,
                "_paintingImage", painting.AddComponent<RawImage>(), "_paintingImage_additional", additional.AddComponent<RawImage>(),
                "_roomTransform", room.transform, "_whiteboard", whiteboard,
                "_cameraStartPos", new Vector3(0, 1.5f, -10), "_cameraEndPos", new Vector3(0, 3, -6),
                "_whiteboardStartPos", new Vector3(0, 2, 8), "_whiteboardEndPos", new Vector3(0, 2, 5));
            // Chairs sit on radius 3 and stand positions on radius 6, at the same 15 angles.
            meetingRoom.ChairCircle_Positions = Positions("Chair", 3);
            meetingRoom.StandPositions = Positions("Stand", 6);
            return meetingRoom;
        }
    }
}
