// Stands in for PlayFab (a game's server and sign-in service): the in-process server (accounts, shared groups, cloud functions) and its hooks for the host and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
    /// <summary>The server behind PlayFabClientAPI, and the hooks the host and tests use: Reset at each program
    /// start, peers logging in and calling cloud functions, shared group keys read and written, a failed login.</summary>
    public static class PlayFabServerStandIn
    {
        // Phases and player states as the game's RoomPhase and RoomPlayerState number them.
        const int PreLightningRound = 1, LightningRound = 2, PreExchangeRound = 3, ExchangeRound = 4, PreFinishingRound = 5, FinishingRound = 6, MeetingFinished = 7;
        const int PreTalk = 0, Talking = 1, FeedbackWaiting = 2, FeedbackAllowDisallow = 3, ReceivingFeedback = 4;

        /// <summary>The game's RoomState as Unity's JsonUtility writes it (enums as numbers).</summary>
        sealed class RoomState
        {
            public int Phase;
            public uint StartTime;
            public string CurrentPlayer = "";
            public int CurrentPlayerState;
            public uint CurrentStartTime;
            public string CurrentFeedbackPlayer = "";
        }

        /// <summary>The parameter each room function's caller names the shared group by.</summary>
        static readonly Dictionary<string, string> RoomFunctions = new Dictionary<string, string>
        {
            ["progressFromPrePhase"] = "PlayfabSharedGroupID", ["allowDisallowFeedback"] = "roomID",
            ["acceptMike"] = "groupID", ["passMike"] = "groupID", ["wantToGiveFeedback"] = "groupID", ["endFeedback"] = "groupID",
            ["progressFromOpenExchangePhase"] = "groupID", ["progressDirectlyToMeetingFinishedPhase"] = "groupID", ["playersLeft"] = "groupID",
        };

        static Dictionary<string, Dictionary<string, string>> s_Groups;
        static readonly HashSet<string> s_Accounts = new HashSet<string>();
        static bool s_FailNextLogin;

        static Dictionary<string, Dictionary<string, string>> Groups { get { if (s_Groups == null) LoadSeed(); return s_Groups; } }

        /// <summary>Whole seconds since the program started (the host resets the clock at each start).</summary>
        public static ulong ServerTime => (ulong)Time.unscaledTime;

        // ------------------------------------------------------------ hooks for the host and tests

        /// <summary>Back to a program start: shared groups from the seed, no accounts, nobody signed in.</summary>
        public static void Reset()
        {
            s_Accounts.Clear();
            s_FailNextLogin = false;
            PlayFabSettings.staticPlayer = new PlayFabAuthenticationContext();
            LoadSeed();
        }

        /// <summary>The next LoginWithCustomID answers an error (once).</summary>
        public static void FailNextLogin() => s_FailNextLogin = true;

        /// <summary>The PlayFabId a custom ID always gets: 16 hex digits of its SHA-256.</summary>
        public static string PlayFabIdFor(string customId) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(customId ?? "")), 0, 8);

        /// <summary>A peer signs in (its account made if new) now; gives its PlayFabId.</summary>
        public static string Login(string customId)
        {
            s_Accounts.Add(customId);
            return PlayFabIdFor(customId);
        }

        /// <summary>The parameter a function's caller names the shared group by.</summary>
        public static string GroupParameter(string functionName) => RoomFunctions.GetValueOrDefault(functionName, "groupID");

        /// <summary>A peer runs a cloud function now, as its client would; null for an unknown function.</summary>
        public static JsonObject CallAs(string customId, string functionName, object parameters) =>
            Run(Login(customId), functionName, ToParameters(parameters));

        public static string GetValue(string groupId, string key) =>
            groupId != null && Groups.TryGetValue(groupId, out var g) && g.TryGetValue(key, out var v) ? v : null;

        /// <summary>Sets a key (null removes it); an unknown group is made.</summary>
        public static void SetValue(string groupId, string key, string value)
        {
            if (!Groups.TryGetValue(groupId, out var g)) Groups[groupId] = g = new Dictionary<string, string>();
            if (value == null) g.Remove(key); else g[key] = value;
        }

        public static string GroupOfInviteCode(string inviteCode) =>
            string.IsNullOrEmpty(inviteCode) ? null
            : Groups.Keys.FirstOrDefault(k => string.Equals(GetValue(k, "InviteCode"), inviteCode, StringComparison.OrdinalIgnoreCase));

        // ------------------------------------------------------------ the server

        // The seed is PlayFab/shared_groups.json beside the program: { groupId: { key: value } }. A value that is
        // not a string is stored as its compact JSON. Its times are offsets: CurrentRoomState's StartTime and
        // CurrentStartTime are seconds after the load, normally the program start (server time 0); below 0 is 0.
        static void LoadSeed()
        {
            var seed = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "shared_groups.json")));
            s_Groups = new Dictionary<string, Dictionary<string, string>>();
            foreach (var group in seed.Properties())
            {
                var g = s_Groups[group.Name] = new Dictionary<string, string>();
                foreach (var key in ((JObject)group.Value).Properties())
                    g[key.Name] = key.Value.Type == JTokenType.String ? (string)key.Value : key.Value.ToString(Formatting.None);
                if (!g.TryGetValue("CurrentRoomState", out var json)) continue;
                var state = JObject.Parse(json);
                foreach (var field in new[] { "StartTime", "CurrentStartTime" })
                    state[field] = Math.Max(0L, (long)ServerTime + ((long?)state[field] ?? 0));
                g["CurrentRoomState"] = Write(state.ToObject<RoomState>());
            }
        }

        internal static PlayFabError TryLogin(string customId, bool createAccount, out string playFabId)
        {
            playFabId = null;
            if (s_FailNextLogin)
            {
                s_FailNextLogin = false;
                return new PlayFabError { Error = "ServiceUnavailable", ErrorMessage = "The login failed (as the stand-in was told)." };
            }
            if (string.IsNullOrEmpty(customId)) return new PlayFabError { Error = "InvalidParams", ErrorMessage = "CustomId is required." };
            if (!createAccount && !s_Accounts.Contains(customId)) return new PlayFabError { Error = "AccountNotFound", ErrorMessage = "User not found." };
            playFabId = Login(customId);
            return null;
        }

        internal static PlayFabError NotLoggedIn() => new PlayFabError { Error = "NotAuthenticated", ErrorMessage = "Must be logged in to call this method." };

        /// <summary>The asked keys (all when none are asked) the group holds; null for an unknown group.</summary>
        internal static Dictionary<string, string> ReadGroup(string groupId, List<string> keys) =>
            groupId == null || !Groups.TryGetValue(groupId, out var g) ? null
            : g.Where(kv => keys == null || keys.Count == 0 || keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value);

        internal static JObject ToParameters(object parameters) => parameters == null ? new JObject() : JObject.FromObject(parameters);

        /// <summary>Runs a cloud function as the given player; null when there is no such function.</summary>
        internal static JsonObject Run(string me, string name, JObject p)
        {
            string S(string key) => p[key] == null || p[key].Type == JTokenType.Null ? null : p[key].ToString();
            switch (name)
            {
                case "generateVivoxTokenProduction": // a plain stand-in signs nothing: the token is the claim
                    return string.IsNullOrEmpty(S("claim")) ? R("1") : R("2", "token", S("claim"));
                case "enterRoom": return EnterRoom(me, GroupOfInviteCode(S("inviteCode")));
                case "registerPlayerInRoom": return Register(me, S("groupID"));
                case "playerReady": return Ready(me, S("groupID"), S("ready"));
            }
            if (!RoomFunctions.TryGetValue(name, out var groupParameter)) return null;

            var groupId = S(groupParameter);
            if (groupId == null || !Groups.TryGetValue(groupId, out var g)) return R("5");
            var list = Players(g, "PlayerList");
            if (!list.Contains(me)) return R("1");
            var st = State(g);
            bool round = st.Phase == LightningRound || st.Phase == ExchangeRound || st.Phase == FinishingRound;
            var result = "2";
            switch (name)
            {
                case "playersLeft":
                    string[] left;
                    try { left = JsonConvert.DeserializeObject<string[]>(S("playfabIDs") ?? ""); }
                    catch (JsonException) { left = null; }
                    if (left == null) return R("5");
                    // a leaver who holds the turn passes it on; one who gives feedback leaves the speaker waiting
                    bool holds = round && left.Contains(st.CurrentPlayer), gives = round && left.Contains(st.CurrentFeedbackPlayer);
                    if (holds) PassOn(g, st, list, left);
                    else if (gives) { st.CurrentPlayerState = FeedbackWaiting; st.CurrentFeedbackPlayer = ""; }
                    list.RemoveAll(left.Contains);
                    g["PlayerList"] = JsonConvert.SerializeObject(list);
                    if (!holds && !gives) return R("2", "currentRoomState", g["CurrentRoomState"]);
                    break;
                case "progressFromPrePhase": // a Pre phase (PreMeeting and Pre*Round are 0, 1, 3, 5) moves on to the next active one or its round
                    if (round || st.Phase >= MeetingFinished) return R("4");
                    st.Phase = NextPhase(g, st.Phase);
                    if (st.Phase % 2 == 0) SetTurn(st, list.FirstOrDefault(), PreTalk); // a round (2, 4, 6) starts with the first member
                    break;
                case "acceptMike":
                    if (!round) return R("4");
                    SetTurn(st, me, Talking);
                    break;
                case "passMike":
                    if (!round) return R("4");
                    if (st.Phase == ExchangeRound && !FreeFlow(g) && st.CurrentPlayerState == Talking)
                    {
                        st.CurrentPlayerState = FeedbackWaiting;
                        st.CurrentFeedbackPlayer = "";
                        result = "6";
                        break;
                    }
                    PassOn(g, st, list, new string[0]);
                    break;
                case "wantToGiveFeedback":
                    if (!round) return R("4");
                    st.CurrentFeedbackPlayer = me;
                    st.CurrentPlayerState = FeedbackAllowDisallow;
                    break;
                case "allowDisallowFeedback": // allow "0" allows, as VoiceChatManager sends it
                    if (!round) return R("4");
                    if (S("allow") == "0") st.CurrentPlayerState = ReceivingFeedback;
                    else { st.CurrentPlayerState = FeedbackWaiting; st.CurrentFeedbackPlayer = ""; }
                    break;
                case "endFeedback":
                    if (!round) return R("4");
                    st.CurrentPlayerState = FeedbackWaiting;
                    st.CurrentFeedbackPlayer = "";
                    break;
                case "progressFromOpenExchangePhase":
                    if (st.Phase != ExchangeRound) return R("4");
                    st.Phase = NextPhase(g, st.Phase);
                    SetTurn(st, "", PreTalk);
                    break;
                case "progressDirectlyToMeetingFinishedPhase":
                    st.Phase = MeetingFinished;
                    SetTurn(st, "", PreTalk);
                    break;
            }
            st.CurrentStartTime = (uint)ServerTime;
            return R(result, "currentRoomState", g["CurrentRoomState"] = Write(st));
        }

        static JsonObject EnterRoom(string me, string groupId)
        {
            if (groupId == null) return R("1");
            var g = Groups[groupId];
            var st = State(g);
            var list = Players(g, "PlayerList");
            if (st.Phase == MeetingFinished) return R("2");
            if (!list.Contains(me) && list.Count >= Capacity(g)) return R("3");
            var startsIn = st.StartTime - (long)ServerTime;
            if (startsIn > 900) return R("4", "startsInSeconds", startsIn.ToString());
            return R("5", "groupID", groupId, "roomstate", g["CurrentRoomState"], "rules", GetValue(groupId, "Rules"), "roomtype", GetValue(groupId, "RoomType"));
        }

        static JsonObject Register(string me, string groupId)
        {
            if (groupId == null || !Groups.TryGetValue(groupId, out var g)) return R("1");
            var list = Players(g, "PlayerList");
            if (!list.Contains(me))
            {
                if (list.Count >= Capacity(g)) return R("4");
                list.Add(me);
                g["PlayerList"] = JsonConvert.SerializeObject(list);
            }
            return R("2", "serverTime", ServerTime, "playerIndexInList", list.IndexOf(me).ToString());
        }

        static JsonObject Ready(string me, string groupId, string ready)
        {
            if (groupId == null || ready == null || !Groups.TryGetValue(groupId, out var g)) return R("1");
            var list = Players(g, "PlayerReadyList");
            list.Remove(me);
            if (ready == "true") list.Add(me);
            return R("2", "playerReadyList", g["PlayerReadyList"] = JsonConvert.SerializeObject(list));
        }

        /// <summary>A result: "result" and then name/value pairs (null values left out).</summary>
        static JsonObject R(string result, params object[] pairs)
        {
            var r = new JsonObject { ["result"] = result };
            for (int i = 0; i + 1 < pairs.Length; i += 2) if (pairs[i + 1] != null) r[(string)pairs[i]] = pairs[i + 1];
            return r;
        }

        /// <summary>The turn goes to the next member after the current one (leavers aside) in PreTalk; after the last, the phase moves on.</summary>
        static void PassOn(Dictionary<string, string> g, RoomState st, List<string> list, string[] leaving)
        {
            var next = list.Skip(list.IndexOf(st.CurrentPlayer) + 1).FirstOrDefault(m => !leaving.Contains(m));
            if (next != null) SetTurn(st, next, PreTalk);
            else { st.Phase = NextPhase(g, st.Phase); SetTurn(st, "", PreTalk); } // after the finishing round (6) comes MeetingFinished (7)
        }

        /// <summary>The phase after this one, past the Pre phase and round of an inactive round.</summary>
        static int NextPhase(Dictionary<string, string> g, int phase)
        {
            if (++phase == PreLightningRound && !Active(g, 0)) phase = PreExchangeRound;
            return phase == PreFinishingRound && !Active(g, 2) ? MeetingFinished : phase;
        }

        static void SetTurn(RoomState st, string player, int state)
        {
            st.CurrentPlayer = player ?? "";
            st.CurrentPlayerState = state;
            st.CurrentFeedbackPlayer = "";
        }

        static List<string> Players(Dictionary<string, string> g, string key) =>
            JsonConvert.DeserializeObject<List<string>>(g.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v) ? v : "[]") ?? new List<string>();

        static RoomState State(Dictionary<string, string> g) =>
            JsonConvert.DeserializeObject<RoomState>(g.TryGetValue("CurrentRoomState", out var v) && !string.IsNullOrEmpty(v) ? v : "{}");

        static string Write(RoomState st)
        {
            st.CurrentPlayer ??= "";
            st.CurrentFeedbackPlayer ??= "";
            return JsonConvert.SerializeObject(st);
        }

        static int Capacity(Dictionary<string, string> g) => int.TryParse(g.GetValueOrDefault("RoomCapacity"), out var c) ? c : int.MaxValue;

        /// <summary>A character of RoundsSetting, as VoiceChatManager reads it: '1' where it is missing ("111").</summary>
        static char Rounds(Dictionary<string, string> g, int index) =>
            g.TryGetValue("RoundsSetting", out var r) && r != null && r.Length > index ? r[index] : '1';

        /// <summary>RoundsSetting's second character '2' makes the exchange round free-flow.</summary>
        static bool FreeFlow(Dictionary<string, string> g) => Rounds(g, 1) == '2';

        /// <summary>RoundsSetting's first and third characters '1' keep the lightning and finishing rounds.</summary>
        static bool Active(Dictionary<string, string> g, int index) => Rounds(g, index) == '1';
    }
}
