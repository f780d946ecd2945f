// Stands in for PlayFab (a game's server and sign-in service): the client API, whose callbacks arrive on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public class PlayFabError
    {
        public string Error;
        public string ErrorMessage;
        public override string ToString() => Error + ": " + ErrorMessage;
    }

    public class PlayFabAuthenticationContext
    {
        public string PlayFabId;
    }

    public static class PlayFabSettings
    {
        /// <summary>The signed-in player; its PlayFabId is set when a login result arrives.</summary>
        public static PlayFabAuthenticationContext staticPlayer = new PlayFabAuthenticationContext();
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() => !string.IsNullOrEmpty(PlayFabSettings.staticPlayer.PlayFabId);

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var customId = request.CustomId;
            var create = request.CreateAccount == true;
            PlayFabCallbackPump.Add(() =>
            {
                var error = PlayFabServerStandIn.TryLogin(customId, create, out var id);
                if (error != null) { errorCallback?.Invoke(error); return; }
                PlayFabSettings.staticPlayer.PlayFabId = id;
                resultCallback?.Invoke(new LoginResult { PlayFabId = id });
            });
        }

        public static void GetSharedGroupData(GetSharedGroupDataRequest request, Action<GetSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var groupId = request.SharedGroupId;
            var keys = request.Keys == null ? null : new List<string>(request.Keys);
            PlayFabCallbackPump.Add(() =>
            {
                if (!IsClientLoggedIn()) { errorCallback?.Invoke(PlayFabServerStandIn.NotLoggedIn()); return; }
                var data = PlayFabServerStandIn.ReadGroup(groupId, keys);
                if (data == null) { errorCallback?.Invoke(new PlayFabError { Error = "SharedGroupNotFound", ErrorMessage = "No shared group " + groupId }); return; }
                var result = new GetSharedGroupDataResult();
                foreach (var pair in data) result.Data[pair.Key] = new SharedGroupDataRecord { Value = pair.Value };
                resultCallback?.Invoke(result);
            });
        }

        /// <summary>Runs the named cloud function as the signed-in player; an unknown function gives an error.</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The server runs the function when the request is sent (a client that quits right after still
            // reaches it); the answer comes on a later frame.
            var name = request.FunctionName;
            var loggedIn = IsClientLoggedIn();
            var result = loggedIn ? PlayFabServerStandIn.Run(PlayFabSettings.staticPlayer.PlayFabId, name, PlayFabServerStandIn.ToParameters(request.FunctionParameter)) : null;
            PlayFabCallbackPump.Add(() =>
            {
                if (!loggedIn) { errorCallback?.Invoke(PlayFabServerStandIn.NotLoggedIn()); return; }
                if (result == null) { errorCallback?.Invoke(new PlayFabError { Error = "CloudScriptNotFound", ErrorMessage = "No cloud function named " + name }); return; }
                resultCallback?.Invoke(new ExecuteCloudScriptResult { FunctionResult = result });
            });
        }
    }

    /// <summary>The hidden DontDestroyOnLoad object whose Update answers, on a later frame, the calls made
    /// before it. Made on first use and again after a host reset destroyed it (its pending calls go with it).</summary>
    internal sealed class PlayFabCallbackPump : MonoBehaviour
    {
        static PlayFabCallbackPump s_Live;
        readonly List<(int frame, Action answer)> m_Pending = new List<(int, Action)>();

        internal static void Add(Action answer)
        {
            if (s_Live == null)
            {
                var go = new GameObject("PlayFabCallbackPump") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                s_Live = go.AddComponent<PlayFabCallbackPump>();
            }
            s_Live.m_Pending.Add((Time.frameCount, answer));
        }

        void Update()
        {
            var due = m_Pending.FindAll(p => p.frame < Time.frameCount);
            m_Pending.RemoveAll(p => p.frame < Time.frameCount);
            foreach (var p in due)
            {
                try { p.answer(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
