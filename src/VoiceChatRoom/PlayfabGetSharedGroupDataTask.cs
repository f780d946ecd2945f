/*
 * Reads one key from a named PlayFab shared group, as a coroutine. GetSharedGroupData stores the
 * key and sends a one-key request. It then yields each frame until a callback sets Result, or
 * until ten unscaled seconds pass. The success callback looks up that stored Key in the response,
 * and callers read Value only when Result is DataRetrievedSuccessfully.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace VoiceChatRoom {

    /// <summary>
    /// This task retrieves the requested key from the requested Shared Group in PlayFab MP Storage
    /// </summary>
    public class PlayfabGetSharedGroupDataTask
    {
        public Results Result { get; private set; }
        /// <summary>
        /// Kept so the success callback knows which entry of the response to look up.
        /// </summary>
        public string Key { get; private set; }
        /// <summary>
        /// Not reset when a new run starts, so on failure it may still hold an earlier run's value.
        /// </summary>
        public string Value { get; private set; }

        public IEnumerator GetSharedGroupData(string sharedGroupID, string key)
        {
            Key = key;
            Result = Results.InProgress;
            var request = new GetSharedGroupDataRequest()
            {
                Keys = new System.Collections.Generic.List<string>(),
                SharedGroupId = sharedGroupID
            };
            request.Keys.Add(key);
            PlayFabClientAPI.GetSharedGroupData(request, GetSharedDataResultCallback, GetSharedDataErrorCallback);
            // Uses unscaled time, so a changed Time.timeScale does not affect the ten-second
            // limit.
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
            if(result.Data.TryGetValue(Key, out var value))
            {
                Value = value.Value;
                Result = Results.DataRetrievedSuccessfully;
            }
            else
            {
                // The request succeeded, but the group has no entry for Key.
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
