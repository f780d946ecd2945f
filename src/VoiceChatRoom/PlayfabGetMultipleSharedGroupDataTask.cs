/*
 * Fetches several keys from one PlayFab shared group in a single request and reports whether every
 * key came back. GetSharedGroupData copies the keys, sends them, and polls each frame until a
 * callback sets Result or ten unscaled seconds pass. The success callback walks the copied key
 * list rather than the returned data. As a result, KeyValues holds only requested keys, and any
 * missing key lowers Result.
 */
using System.Collections;
using System.Collections.Generic;
using CALMENO;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace VoiceChatRoom {

    /// <summary>
    /// This task retrieves the requested keys from the requested Shared Group in PlayFab MP Storage
    /// Success: Result = Results.AllDataRetrievedSuccessfully
    /// Some keys not found on PlayFab: Result = Results.NotAllDataRetrieved
    /// Failure due to a PlayFab error: Result = Results.Error
    /// </summary>
    public class PlayfabGetMultipleSharedGroupDataTask
    {
        /// <summary>
        /// The same list is sent as the request's Keys and later checked key by key in the success
        /// callback.
        /// </summary>
        private List<string> _keysToGet;

        public Results Result { get; private set; }
        /// <summary>
        /// Replaced with a new dictionary on each successful response and stays null until the
        /// first one.
        /// </summary>
        public Dictionary<string, string> KeyValues { get; private set; }

        public IEnumerator GetSharedGroupData(string sharedGroupID, IEnumerable<string> keys)
        {
            // Copying means later changes to the caller's sequence affect neither the request nor
            // the check.
            _keysToGet = new List<string>(keys);
            Result = Results.InProgress;
            var request = new GetSharedGroupDataRequest()
            {
                Keys = _keysToGet,
                SharedGroupId = sharedGroupID
            };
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
            Result = Results.Error;
        }

        void GetSharedDataResultCallback(GetSharedGroupDataResult result)
        {
            // Starts as full success and is lowered by any missing key. For example, requesting A
            // and B when only A is stored gives KeyValues {A} and NotAllDataRetrieved; an empty
            // key list gives success with an empty dictionary.
            Result = Results.AllDataRetrievedSuccessfully;
            KeyValues = new Dictionary<string, string>();

            foreach (var key in _keysToGet)
            {
                if (result.Data.TryGetValue(key, out var dataRecord))
                {
                    // A key requested twice just writes the same entry again.
                    KeyValues[key] = dataRecord.Value;
                }
                else
                {
                    Result = Results.NotAllDataRetrieved;
                }
            }
        }

        public enum Results
        {
            InProgress,
            AllDataRetrievedSuccessfully,
            NotAllDataRetrieved,
            Error,
            TimedOut
        }
    }

}
