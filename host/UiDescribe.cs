// The short text `show` prints for a visible UI component: texts in quotes, [button], [x]/[ ], [slider 0.50],
// [input "text"], [dropdown "caption" i/n], <sprite NAME>, <texture NAME>, [character LOOK at X,Z [walking] STATE],
// [outlined] (a hovered world object); " (disabled)" after a selectable that takes no input; [gui "text"] for
// IMGUI labels; the city's train doors, portal glow and moving objects. Nothing for disabled components or
// under a CanvasGroup with alpha 0 or a disabled Canvas.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;
using PathCreation.Examples;
using VoiceChatRoom;
using static Host.SceneKit;

namespace Host
{
    public static class UiDescribe
    {
        /// <summary>`show [path]`: each active object (under the path) that shows something, by path.</summary>
        public static string Show(string path)
        {
            var root = path == "" ? null : Player.Find(path);
            var text = new StringBuilder();
            foreach (var go in Engine.SceneObjects().Where(g => g.activeInHierarchy && (root == null || g.transform.IsChildOf(root.transform))))
            {
                var shown = string.Join(" ", go.GetComponents<Component>().Select(Describe).Where(d => d != null));
                if (shown != "") text.AppendLine($"{Player.PathOf(go)}: {shown}");
            }
            return text.ToString();
        }

        public static string Describe(Component c)
        {
            if (!c || c is Behaviour b && !b.isActiveAndEnabled || Hidden(c.gameObject)) return null;
            var off = c is Selectable s && !s.IsInteractable() ? " (disabled)" : "";
            switch (c)
            {
                case TMP_Text t: return $"\"{t.text}\"";
                case Text t: return $"\"{t.text}\"";
                case Button _: return "[button]" + off;
                case Toggle t: return (t.isOn ? "[x]" : "[ ]") + off;
                case Slider sl: return $"[slider {sl.value.ToString("0.00", CultureInfo.InvariantCulture)}]" + off;
                case TMP_InputField f: return $"[input \"{f.text}\"]" + off;
                case TMP_Dropdown d: return $"[dropdown \"{Caption(d)}\" {d.value}/{d.options.Count}]" + off;
                case Image i when i.sprite: return $"<sprite {i.sprite.name}>";
                case RawImage r when r.texture: return $"<texture {r.texture.name}>";
                case Character ch: return FormattableString.Invariant($"[character {ch.GetCurrentLookString()} at {ch.transform.position.x:0.0},{ch.transform.position.z:0.0} ")
                    + $"{(ch.IsCurrentlyWalking ? "walking " : "")}{Field(typeof(Character), "_state").GetValue(ch)}]";
                case EPOOutline.Outlinable _: return "[outlined]";
                case MeetingRoom _: return "[room]";
                case CityTrain train: return $"[train doors {Doors(train.Private<CityTrain.TrainDoorTransform[]>("_doorTransforms_Left"))} | "
                    + $"{Doors(train.Private<CityTrain.TrainDoorTransform[]>("_doorTransforms_Right"))}{(train.Private<GameObject[]>("_TrainNightObjects").Any(o => o.activeSelf) ? ", night" : "")}]";
                case MeshRenderer r when r.CompareTag("AreaPortal"): return $"[portal glow {Number(r.sharedMaterial.GetFloat("_Intensity"))}]";
                case Flatten _: case PathFollowerPlus _: case PathFollower _: return $"[at {Vector(c.transform.position)} facing {Vector(c.transform.forward)}]";
                case Behaviour g when ImGui.LabelsOf(g).Count > 0: return string.Concat(ImGui.LabelsOf(g).Select(l => $"[gui \"{l.Replace("\n", "\\n")}\"]"));
                default: return null;
            }
        }

        static T Private<T>(this Component c, string name) => (T)Field(c.GetType(), name).GetValue(c);
        static string Number(float f) => f.ToString("0.00", CultureInfo.InvariantCulture);
        static string Vector(Vector3 v) => $"({Number(v.x)}, {Number(v.y)}, {Number(v.z)})";
        static string Doors(CityTrain.TrainDoorTransform[] doors) => string.Join(" ", doors.Select(d => Mathf.RoundToInt(Mathf.DeltaAngle(0, d.DoorTransform.localEulerAngles.z))));

        static string Caption(TMP_Dropdown d) =>
            d.captionText ? d.captionText.text : d.value < d.options.Count ? d.options[d.value].text : "";

        static bool Hidden(GameObject go) =>
            CanvasGroup.Combined(go).alpha <= 0f || go.GetComponentsInParent<Canvas>(true).Any(canvas => !canvas.enabled);
    }
}
