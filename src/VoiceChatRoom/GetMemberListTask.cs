/*
 * Reads the "PlayerList" entry of the current room's PlayFab shared group and turns its JSON array
 * into MemberList. GetMemberList sends one request for that key using
 * VoiceChatRoomData.PlayfabSharedGroupID. It then yields each frame until a callback changes
 * Result, or until ten unscaled seconds pass. Callers yield the coroutine and read MemberList only
 * when Result is DataRetrievedSuccessfully.
 */
using System.Collections;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace VoiceChatRoom {

    /// <summary>
    /// This task retrieves the member list from the Shared Group in PlayFab MP Storage
    /// </summary>
    public class GetMemberListTask
    {
        public Results Result { get; private set; }
        /// <summary>
        /// Not cleared when a run starts, so after a failed run it still holds whatever an earlier
        /// successful run stored.
        /// </summary>
        public string[] MemberList;

        public IEnumerator GetMemberList()
        {
            Result = Results.InProgress;
            var request = new GetSharedGroupDataRequest()
            {
                Keys = new System.Collections.Generic.List<string>(),
                SharedGroupId = VoiceChatRoomData.PlayfabSharedGroupID
            };
            request.Keys.Add("PlayerList");
            PlayFabClientAPI.GetSharedGroupData(request, GetSharedDataResultCallback, GetSharedDataErrorCallback);
            float timeout = 10;
            while (Result == Results.InProgress)
            {
                yield return null;
                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    Result = Results.TimedOut;
                    yield break;
                }
            }
        }

        void GetSharedDataErrorCallback(PlayFabError error)
        {
            Result = Results.UnknownError;
        }

        void GetSharedDataResultCallback(GetSharedGroupDataResult result)
        {
            if(result.Data.TryGetValue("PlayerList", out var value))
            {
                // The stored value must be a JSON array of strings; for example, ["a","b"] becomes
                // a two-element array.
                MemberList = JsonConvert.DeserializeObject<string[]>(value.Value);
                Result = Results.DataRetrievedSuccessfully;
            }
            else
            {
                // The request itself succeeded, but the group has no "PlayerList" entry.
                Result = Results.KeyNotFound;
            }
        }

        public enum Results
        {
            InProgress,
            DataRetrievedSuccessfully,
            KeyNotFound,
            UnknownError,
            TimedOut
        }
    }

}
