// The Unity player's part: starts a build's first scene, runs frames, and turns typed lines into the
// user's input (DESIGN.md, "The start").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CALMENO;
using UnityEngine;
using UnityEngine.Hosting;
using PlayFab;
using Vivox;
using VoiceChatRoom;

namespace Host
{
    public static class Player
    {
        /// <summary>The builds of the game by host scene name: each registers its scene builders, the first is loaded.</summary>
        public static readonly Dictionary<string, Action> Builds = new Dictionary<string, Action>
        {
            ["chattool"] = ChatToolScenes.Register,
            ["fair"] = FairScenes.Register,
            ["adventure"] = AdventureScenes.Register,
            ["booth"] = PreviewScenes.RegisterBooth,
            ["standee"] = PreviewScenes.RegisterStandee,
            ["npc"] = PreviewScenes.RegisterNpc,
            ["designer"] = ChatToolScenes.RegisterDesigner,
            ["tech"] = TechScene.Register,
        };

        /// <summary>A fresh program start with the given build: engine and game state reset, first scene built.</summary>
        public static bool Start(string build)
        {
            if (!Builds.TryGetValue(build, out var register)) return false;
            Engine.Reset();
            GameStatics.Reset();
            PlayFabServerStandIn.Reset();
            VivoxStandIn.Reset();
            register();
            Engine.LoadSceneNow(Engine.SceneBuilders[0].Key);
            return true;
        }

        public static void Quit()
        {
            Application.Quit();
            if (!Engine.HasQuit) Engine.Frame();
        }

        public static void Frames(int count)
        {
            // Transfers under way finish before the next frame, so a request answers on the frame after it is sent.
            for (int i = 0; i < count && !Engine.HasQuit; i++)
            {
                WebRequests.WaitForTransfers();
                Engine.Frame();
            }
        }

        /// <summary>Runs one typed line, then one frame (a wait runs its frames instead).</summary>
        public static void Run(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) { Frames(1); return; }
            var rest = parts.Length > 1 ? parts[1] : "";
            try
            {
                switch (parts[0])
                {
                    case "show": Console.Write(UiDescribe.Show(rest)); break;
                    case "click": Click(Find(rest)); break;
                    case "type": var typed = rest.Split(' ', 2); Report(UiInput.Type(Find(typed[0]), typed.Length > 1 ? typed[1] : "")); break;
                    case "pick": var picked = rest.Split(' '); Report(UiInput.Pick(Find(picked[0]), int.Parse(picked[1]))); break;
                    case "slide": var slid = rest.Split(' '); Report(UiInput.Slide(Find(slid[0]), Float(slid[1]))); break;
                    case "states": Console.WriteLine(States()); break;
                    case "wait": Frames(Mathf.Max(1, Mathf.RoundToInt(Float(rest) * 60))); return;
                    case "mouse": var xy = rest.Split(' '); Input.SetMousePosition(new Vector3(Float(xy[0]), Float(xy[1]), 0)); break;
                    case "press": Input.PressMouse(rest == "" ? 0 : int.Parse(rest)); break;
                    case "release": Input.ReleaseMouse(rest == "" ? 0 : int.Parse(rest)); break;
                    case "key": Input.PressKey(Enum.Parse<KeyCode>(rest, true)); break;
                    case "clipboard": GUIUtility.systemCopyBuffer = rest; break;
                    case "call": Call(rest); break;
                    case "peer": Peer(rest); break;
                    case "quit": Application.Quit(); break;
                    default: Console.WriteLine($"Unknown command '{parts[0]}'."); return;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(e.Message);
                return;
            }
            Frames(1);
        }

        /// <summary>
        /// peer join ID NAME | leave ID | say ID TEXT | speak ID on|off | call ID FUNCTION [NAME=VALUE ...]: the other
        /// members of the meeting. A joining peer's own client signs in, registers in the local player's room and joins
        /// its voice channel; a calling one runs the cloud function for the local player's room, prints its result code
        /// and sends what the game's client sends after it: the new room state ('1') or the ready list ('6').
        /// </summary>
        static void Peer(string rest)
        {
            var words = rest.Split(' ', 3);
            var id = PlayFabServerStandIn.PlayFabIdFor(words[1]);
            var arg = words.Length > 2 ? words[2] : "";
            bool done;
            switch (words[0])
            {
                case "join":
                    var group = VoiceChatRoomData.PlayfabSharedGroupID;
                    if (string.IsNullOrEmpty(group)) { Console.WriteLine("No meeting to join."); return; }
                    PlayFabServerStandIn.Login(words[1]);
                    PlayFabServerStandIn.CallAs(words[1], "registerPlayerInRoom", new { groupID = group });
                    done = VivoxStandIn.Join(id, arg == "" ? words[1] : arg);
                    break;
                case "leave": done = VivoxStandIn.Leave(id); break;
                case "say": done = VivoxStandIn.Say(id, arg); break;
                case "speak": done = VivoxStandIn.Speak(id, arg == "on"); break;
                case "call":
                    var values = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var parameters = new Dictionary<string, string> { [PlayFabServerStandIn.GroupParameter(values[0])] = VoiceChatRoomData.PlayfabSharedGroupID };
                    foreach (var pair in values.Skip(1).Select(v => v.Split('=', 2))) parameters[pair[0]] = pair.Length > 1 ? pair[1] : "";
                    var result = PlayFabServerStandIn.CallAs(words[1], values[0], parameters);
                    done = result != null;
                    if (!done) break;
                    Console.WriteLine($"{values[0]}: result {result["result"]}");
                    if (result.TryGetValue("currentRoomState", out var state)) done = VivoxStandIn.Say(id, "1" + state);
                    if (result.TryGetValue("playerReadyList", out var ready)) done = VivoxStandIn.Say(id, "6" + ready);
                    break;
                default: throw new ArgumentException($"Unknown peer line '{words[0]}'.");
            }
            if (!done) Console.WriteLine($"Peer {words[1]} can't {words[0]} now.");
        }

        static void Report(string problem)
        {
            if (problem != null) Console.WriteLine(problem);
        }

        /// <summary>A UI element takes the click through the event system; on a world object the pointer is
        /// moved onto it and mouse button 0 pressed for a frame and released.</summary>
        static void Click(GameObject go)
        {
            if (go.transform is RectTransform) { Report(UiInput.Click(go)); return; }
            var collider = go.GetComponentInChildren<Collider>();
            var point = collider != null ? collider.bounds.center : go.transform.position;
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(point));
            Input.PressMouse(0);
            Frames(1);
            Input.ReleaseMouse(0);
        }

        static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>The set VoiceChatStates, in enum order.</summary>
        public static string States() =>
            string.Join(" ", Enum.GetValues<VoiceChatStates>().Where(MultiStateMachine<VoiceChatStates>.IsStateSet));

        /// <summary>Finds a scene object by its path of names joined by '/'; a unique name alone is enough.</summary>
        public static GameObject Find(string path)
        {
            var names = path.Trim('/').Split('/');
            var matches = Engine.SceneObjects().Where(go => Matches(go.transform, names)).ToList();
            if (matches.Count > 1) matches = matches.Where(go => go.activeInHierarchy).ToList();
            if (matches.Count == 0) throw new ArgumentException($"No object '{path}'.");
            if (matches.Count > 1) throw new ArgumentException($"'{path}' names {matches.Count} objects: {string.Join(", ", matches.Select(PathOf))}");
            return matches[0];
        }

        static bool Matches(Transform t, string[] names)
        {
            for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || NameOf(t.gameObject) != names[i] && t.name != names[i]) return false;
            return true;
        }

        /// <summary>The object's name; among siblings of the same name, with its index: Entry[0], Entry[1].</summary>
        static string NameOf(GameObject go)
        {
            var siblings = go.transform.parent == null
                ? Engine.SceneObjects().Where(g => g.transform.parent == null).Select(g => g.transform).ToList()
                : go.transform.parent.Cast<Transform>().ToList();
            var same = siblings.Where(s => s.name == go.name).ToList();
            return same.Count > 1 ? $"{go.name}[{same.IndexOf(go.transform)}]" : go.name;
        }

        public static string PathOf(GameObject go) => (go.transform.parent == null ? "" : PathOf(go.transform.parent.gameObject) + "/") + NameOf(go);

        /// <summary>call PATH Component.Method [ARG]: what a scene's event wiring would call.</summary>
        static void Call(string rest)
        {
            var words = rest.Split(' ', 3);
            var go = Find(words[0]);
            var target = words[1].Split('.');
            var component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == target[0])
                ?? throw new ArgumentException($"'{words[0]}' has no component {target[0]}.");
            var methods = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == target[1] && m.GetParameters().Length == (words.Length > 2 ? 1 : 0)).ToList();
            if (methods.Count == 0) throw new ArgumentException($"{target[0]} has no method {target[1]} for that argument.");
            var method = methods[0];
            var args = words.Length > 2 ? new[] { Convert(words[2], method.GetParameters()[0].ParameterType) } : null;
            method.Invoke(component, args);
        }

        static object Convert(string value, Type type) =>
            type.IsEnum ? Enum.Parse(type, value, true) : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}
