/*
 * Wraps a PlayFab CloudScript call that turns a Vivox claim into a signed token, as a coroutine.
 * GenerateVivoxToken sets Result to InProgress and sends the request. It then yields once per
 * frame until one of the two callbacks replaces Result, or until ten unscaled seconds pass. The
 * success callback copies the token and the script's own status code, while the error callback
 * only records UnknownError. Callers yield the coroutine, then read Result and, on Success, Token.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace VoiceChatRoom {

    /// <summary>
    /// This class calls the generateVivoxTokenProduction CloudScript, which signs the given claim and returns a complete token
    /// for requesting to login to Vivox, the Voice Chat Service.
    /// </summary>
    public class GenerateVivoxTokenTask
    {
        /// <summary>
        /// The numbers are explicit because the result callback casts the script's numeric status
        /// straight to this enum, so they must match the codes the script returns.
        /// </summary>
        public enum GenerateVivoxTokenResults
        {
            InProgress = 0,
            MissingParameters = 1,
            Success = 2,
            UnknownError = 99,
            TimedOut = 100,
        }

        public GenerateVivoxTokenResults Result;
        /// <summary>
        /// Filled whenever the script returns a "token" key, even if its status is not Success, so
        /// check Result before using it.
        /// </summary>
        public string Token;

        public GenerateVivoxTokenTask()
        {
            
        }

        public IEnumerator GenerateVivoxToken(string claim)
        {
            Result = GenerateVivoxTokenResults.InProgress;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "generateVivoxTokenProduction",
                GeneratePlayStreamEvent = true,
                FunctionParameter = new { claim = claim }
            },GenerateVivoxTokenResultCallback,GenerateVivoxTokenErrorCallback);
            // Counted down with unscaled time, so a paused or slowed Time.timeScale does not
            // stretch the ten-second limit.
            float timeout = 10;
            while (Result == GenerateVivoxTokenResults.InProgress)
            {
                yield return null;
                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    Result = GenerateVivoxTokenResults.TimedOut;
                    yield break;
                }
            }
        }
      
        void GenerateVivoxTokenResultCallback(ExecuteCloudScriptResult result)
        {
            //The JSON Data is deserialized in the request result.
            JsonObject resultRealJson = (JsonObject) result.FunctionResult;
            // A failed or throwing function answers without a result.
            if (resultRealJson == null)
            {
                Result = GenerateVivoxTokenResults.UnknownError;
                return;
            }

            if (resultRealJson.TryGetValue("token", out var token))
            {
                Token = (string) token;
            }

            if (resultRealJson.TryGetValue("result", out var ret))
            {
                // The status arrives as a string, so "2" parses to 2 and casts to Success. A "0"
                // leaves Result at InProgress, so the coroutine keeps waiting until its timeout.
                GenerateVivoxTokenResults returnResult = (GenerateVivoxTokenResults)int.Parse((string)ret);
                Result = returnResult;
            }
            else
            {
                // A missing status counts as failure even when a token was returned.
                Result = GenerateVivoxTokenResults.UnknownError;
            }
        }

        void GenerateVivoxTokenErrorCallback(PlayFabError error)
        {
            // The error details are dropped, so callers only see UnknownError.
            Result = GenerateVivoxTokenResults.UnknownError;
        }
    }
}
