/*
 * Wraps PlayFab CloudScript calls for the voice-chat room as coroutine tasks. Each task sets its
 * Result to InProgress, calls ExecuteCloudScript and polls once per frame until a callback writes
 * another code or 10 unscaled seconds pass, which gives TimedOut. Callers create a task, yield its
 * coroutine, then read Result and any returned fields. EnterRoomTask stores the room's group ID in
 * VoiceChatRoomData, which the mike, leave and ready tasks, and the generic task by default, send
 * as groupID. RegisterPlayerTask and PlayerReadyTask repeat their call after a two second pause
 * while the reply is MutexLockedTryAgain.
 */
using System;
using System.Collections;
using CALMENO;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace VoiceChatRoom
{
    internal class EnterRoomTask
    {
        /// <summary>
        /// Values must match the numeric codes of the enterRoom reply, because the callback casts
        /// the parsed code straight to this enum; InProgress is 0 here, so a returned "0" keeps the
        /// poll loop waiting until it times out.
        /// </summary>
        public enum EnterRoomResults
        {
            InProgress = 0,
            InviteCodeInvalid = 1,
            MeetingAlreadyOver = 2,
            NoSpaceLeft = 3,
            TooEarly = 4,
            Success = 5,
            
            Failed = 99,
            TimedOut = 100
        }
        
        /// <summary>
        /// Stays InProgress while waiting; the loop in TriggerEnterRoom ends as soon as a callback
        /// writes any other value.
        /// </summary>
        public EnterRoomTask.EnterRoomResults EnterRoomResult;
        public string ReturnedRoomState;
        public string ReturnedRules;
        /// <summary>
        /// Keeps -1 when startsInSeconds is absent; ReturnedRoomState, ReturnedRules,
        /// StartsInSeconds and RoomType are not reset per call, so a reused instance keeps earlier
        /// values for keys missing from a new reply.
        /// </summary>
        public int StartsInSeconds = -1;
        public int RoomType;

        public IEnumerator TriggerEnterRoom(string inviteCode)
        {
            // A null or empty code is rejected locally without any server call.
            if (string.IsNullOrEmpty(inviteCode))
            {
                EnterRoomResult = EnterRoomResults.InviteCodeInvalid;
                yield break;
            }

            EnterRoomResult = EnterRoomResults.InProgress;
            ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest
            {
                FunctionName = "enterRoom",
                GeneratePlayStreamEvent = true,
                FunctionParameter = new { inviteCode = inviteCode }
            };
            
            // The callbacks arrive on a later frame, so the loop below waits on the field they
            // set.
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, EnterRoomResultCallback, EnterRoomErrorCallback);
            
            // Counts down with unscaledDeltaTime, so a changed Time.timeScale does not stretch the
            // limit; at 60 frames per second it expires after about 600 frames.
            float timeout = 10;
            while (EnterRoomResult == EnterRoomResults.InProgress)
            {
                yield return null;

                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    EnterRoomResult = EnterRoomResults.TimedOut;
                    yield break;
                }
            }
        }

        private void EnterRoomResultCallback(ExecuteCloudScriptResult result)
        {
            // The cast assumes the function returned a JSON object; any other reply type throws
            // here.
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;
            if (resultAsJsonObject.TryGetValue("groupID", out object sharedGroupIDObject))
            {
                // Written to the shared static that AcceptMike, PassMike, PlayersLeft, PlayerReady
                // and the generic task read, so room entry has to come before them.
                VoiceChatRoomData.PlayfabSharedGroupID = (string)sharedGroupIDObject;
            }

            if (resultAsJsonObject.TryGetValue("roomstate", out object roomState))
            {
                this.ReturnedRoomState = (string)roomState;
            }

            if (resultAsJsonObject.TryGetValue("rules", out object rules))
            {
                this.ReturnedRules = (string)rules;
            }

            if (resultAsJsonObject.TryGetValue("startsInSeconds", out object startsIn))
            {
                // TryParse writes 0 when parsing fails, so a present but non-numeric
                // startsInSeconds turns the -1 default into 0.
                Int32.TryParse((string)startsIn, out StartsInSeconds);
            }
            if (resultAsJsonObject.TryGetValue("roomtype", out object roomType))
            {
                Int32.TryParse((string)roomType, out RoomType);
            }
            
            
            // The result code is applied last; "3" parses to 3 and maps to NoSpaceLeft, while
            // non-numeric text makes Int32.Parse throw before Result is changed.
            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                int enterRoomResultCode =  Int32.Parse((string) resultCode);
                this.EnterRoomResult = (EnterRoomResults) enterRoomResultCode;
                return;
            }

            // A reply without a result code counts as Failed, which ends the poll loop.
            this.EnterRoomResult = EnterRoomResults.Failed;
        }

        private void EnterRoomErrorCallback(PlayFabError error)
        {
            Debug.LogError("EnterRoom cloudscript resulted in an error: " + error);
            this.EnterRoomResult = EnterRoomResults.Failed;
        }
    }
    
    public class RegisterPlayerTask
    {
        /// <summary>
        /// Same cast-from-code rule as EnterRoomResults, again with InProgress as 0.
        /// </summary>
        public enum RegisterPlayerInRoomResults
        {
            InProgress = 0,
            MissingParameters = 1,
            Success = 2,
            MutexLockedTryAgain = 3,
            NoSpaceLeft = 4,
            UnknownError = 99,
            TimedOut = 100
        }
        
        public RegisterPlayerTask.RegisterPlayerInRoomResults Result;

        public IEnumerator RegisterPlayer(string groupID)
        {
            // Each pass resends the call with a fresh 10 second limit; a timeout ends the whole
            // coroutine, while MutexLockedTryAgain waits and loops.
            do
            {
                this.Result = RegisterPlayerInRoomResults.InProgress;
                ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "registerPlayerInRoom",
                    GeneratePlayStreamEvent = true,
                    FunctionParameter = new
                    {
                        groupID = groupID,
                    }
                };
                PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, this.RegisterPlayerInRoomResultCallback, this.RegisterPlayerErrorCallback);
                
                float timeout = 10;
                while (this.Result == RegisterPlayerTask.RegisterPlayerInRoomResults.InProgress)
                {
                    yield return null;

                    timeout -= Time.unscaledDeltaTime;
                    if (timeout <= 0)
                    {
                        this.Result = RegisterPlayerTask.RegisterPlayerInRoomResults.TimedOut;
                        yield break;
                    }
                }

                if (this.Result == RegisterPlayerTask.RegisterPlayerInRoomResults.MutexLockedTryAgain)
                {
                    // WaitForSeconds runs on scaled time, unlike the unscaled timeout above.
                    yield return new WaitForSeconds(2);
                }
            }
            while (this.Result == RegisterPlayerTask.RegisterPlayerInRoomResults.MutexLockedTryAgain);
        }

        private void RegisterPlayerInRoomResultCallback(ExecuteCloudScriptResult result)
        {
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;
            // Kept as the raw string under the RoomPlayerIndexInList key of KeyValueStore.
            if (resultAsJsonObject.TryGetValue("playerIndexInList", out object myIndex))
            {
                KeyValueStore.SetValue("RoomPlayerIndexInList", (string)myIndex);
            }
            if (resultAsJsonObject.TryGetValue("serverTime", out object serverTime))
            {
                // The unboxing cast needs the value boxed as ulong, otherwise it throws
                // InvalidCastException; serverTime 1000 at unscaledTime 12.7 gives 1000 - 12 =
                // 988, and the narrowing to uint keeps only the low 32 bits.
                VoiceChatRoomData.OffsetToServerTime = (uint)((ulong)serverTime - (uint)Time.unscaledTime);
            }

            // As in EnterRoomTask, the code is cast without range checks, so any value other than
            // 0 or 3 ends the retry loop.
            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                int registerPlayerInRoomResultCode = Int32.Parse((string) resultCode);
                this.Result = (RegisterPlayerTask.RegisterPlayerInRoomResults) registerPlayerInRoomResultCode;
                return;
            }

            // A missing code maps to UnknownError, which also stops the retry loop.
            this.Result = RegisterPlayerTask.RegisterPlayerInRoomResults.UnknownError;
        }

        private void RegisterPlayerErrorCallback(PlayFabError error)
        {
            // Transport errors map to UnknownError without logging the error.
            this.Result = RegisterPlayerTask.RegisterPlayerInRoomResults.UnknownError;
        }
    }
    
    public class AcceptMikeTask
    {
        /// <summary>
        /// InProgress is 98 here, apart from the codes 1 to 5, so a returned code never keeps the
        /// poll loop waiting.
        /// </summary>
        public enum AcceptMikeResults
        {
            NotPartOfRoom = 1,
            Success = 2,
            NotYourTurn = 3,
            NotTheRightPhase = 4,
            MissingParameters = 5,
            
            InProgress = 98,
            UnknownError = 99,
            TimedOut = 100
        }
        
        public AcceptMikeTask.AcceptMikeResults Result;
        public string NewRoomState;
        
        public IEnumerator AcceptMike()
        {
            // Cleared on each call so a failed call does not leave the room state of an earlier
            // call behind.
            this.NewRoomState = "";
            
            this.Result = AcceptMikeResults.InProgress;
            ExecuteCloudScriptRequest 
                cloudScriptRequest = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "acceptMike",
                    GeneratePlayStreamEvent = true,
                    FunctionParameter = new
                    {
                        groupID = VoiceChatRoomData.PlayfabSharedGroupID,
                    }
                };
            // The group ID comes from VoiceChatRoomData as set by EnterRoomTask.
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, this.AcceptMikeResultCallback, this.ErrorCallback);
                
            float timeout = 10;
            while (this.Result == AcceptMikeTask.AcceptMikeResults.InProgress)
            {
                yield return null;

                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    this.Result = AcceptMikeTask.AcceptMikeResults.TimedOut;
                    yield break;
                }
            }
        }

        private void ErrorCallback(PlayFabError error)
        {
            Debug.LogError("acceptMike cloudscript had an error: " + error);
            this.Result = AcceptMikeResults.UnknownError;
        }

        private void AcceptMikeResultCallback(ExecuteCloudScriptResult result)
        {
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;

            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                // "2" maps to Success and "3" to NotYourTurn; non-numeric text makes Int32.Parse
                // throw before Result changes.
                int acceptMikeResultCode = Int32.Parse((string) resultCode);
                this.Result = (AcceptMikeResults) acceptMikeResultCode;
                Debug.Log("acceptMike cloudfunction executed successfully. Result: " + this.Result.ToString());

                // Room state is taken only on Success, so every other code leaves NewRoomState as
                // the empty string set at the start.
                if (this.Result == AcceptMikeResults.Success)
                {
                    if (resultAsJsonObject.TryGetValue("currentRoomState", out object newRoomState))
                    {
                        this.NewRoomState = (string)newRoomState;
                    }
                }
            }
            else
            {
                Debug.LogError("acceptMike cloudfunction had some unknown error. look in the playfab playstream logs.");
                this.Result = AcceptMikeResults.UnknownError;
            }
        }
    }
    
    public class PassMikeTask
    {
        /// <summary>
        /// Same layout as AcceptMikeResults plus ProceededToFeedback as 6.
        /// </summary>
        public enum PassMikeResults
        {
            NotPartOfRoom = 1,
            Success = 2,
            NotYourTurn = 3,
            NotTheRightPhase = 4,
            MissingParameters = 5,
            ProceededToFeedback = 6,
            
            InProgress = 98,
            UnknownError = 99,
            TimedOut = 100
        }
        
        public PassMikeTask.PassMikeResults Result;
        public string NewRoomState;
        
        public IEnumerator PassMike()
        {
            this.NewRoomState = "";
            
            this.Result = PassMikeResults.InProgress;
            ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
            {
                FunctionName = "passMike",
                GeneratePlayStreamEvent = true,
                FunctionParameter = new
                {
                    groupID = VoiceChatRoomData.PlayfabSharedGroupID,
                }
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, this.PassMikeResultCallback, this.ErrorCallback);
            
            
            float timeout = 10;
            while (this.Result == PassMikeTask.PassMikeResults.InProgress)
            {
                yield return null;

                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    this.Result = PassMikeTask.PassMikeResults.TimedOut;
                    yield break;
                }
            }
        }
        
        private void ErrorCallback(PlayFabError error)
        {
            Debug.LogError("passMike cloudscript had an error: " + error);
            this.Result = PassMikeResults.UnknownError;
        }

        private void PassMikeResultCallback(ExecuteCloudScriptResult result)
        {
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;

            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                int passMikeResultCode = Int32.Parse((string) resultCode);
                this.Result = (PassMikeResults) passMikeResultCode;
                Debug.Log("passMike cloudfunction executed successfully, result: " + this.Result.ToString());

                // ProceededToFeedback also carries the updated room state, unlike the other codes
                // that are not Success.
                if (this.Result == PassMikeResults.Success || this.Result == PassMikeResults.ProceededToFeedback)
                {
                    if (resultAsJsonObject.TryGetValue("currentRoomState", out object newRoomState))
                    {
                        this.NewRoomState = (string)newRoomState;
                    }
                }
            }
            else
            {
                Debug.LogError("passMike cloudfunction had some unknown error. look in the playfab playstream logs.");
                this.Result = PassMikeResults.UnknownError;
            }
        }
    }
    
    
    public class PlayerLeftTask
    {
        public enum PlayerLeftResults
        {
            NotPartOfRoom = 1,
            Success = 2,
            NotAllowed = 3,
            NotTheRightPhase = 4,
            MissingParameters = 5,
            
            InProgress = 98,
            UnknownError = 99,
            TimedOut = 100
        }
        
        public PlayerLeftTask.PlayerLeftResults Result;
        public string NewRoomState;

        /// <summary>
        /// A null array throws at Length on the first MoveNext, before any call is made.
        /// </summary>
        public IEnumerator PlayersLeft(string[] playfabIDs)
        {
            // don't need to call playersleft if nobody left
            if (playfabIDs.Length == 0)
            { 
                // This early exit skips the reset below, so NewRoomState keeps whatever a previous
                // call on this instance left.
                Result = PlayerLeftResults.Success;
                yield break;
            }
            
            this.NewRoomState = "";
            
            this.Result = PlayerLeftResults.InProgress;
            ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
            {
                FunctionName = "playersLeft",
                GeneratePlayStreamEvent = true,
                FunctionParameter = new
                {
                    groupID = VoiceChatRoomData.PlayfabSharedGroupID,
                    playfabIDs = Newtonsoft.Json.JsonConvert.SerializeObject(playfabIDs)
                }
            };
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, this.PlayerLeftResultCallback, this.ErrorCallback);
            
            
            float timeout = 10;
            while (this.Result == PlayerLeftResults.InProgress)
            {
                yield return null;

                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    this.Result = PlayerLeftResults.TimedOut;
                    yield break;
                }
            }
        }
        
        private void ErrorCallback(PlayFabError error)
        {
            Debug.LogError("playerLeft cloudscript had an error: " + error);
            this.Result = PlayerLeftResults.UnknownError;
        }

        private void PlayerLeftResultCallback(ExecuteCloudScriptResult result)
        {
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;

            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                int playerLeftResultCode = Int32.Parse((string) resultCode);
                // Same cast rule: "3" maps to NotAllowed, and non-numeric text makes Int32.Parse
                // throw first.
                this.Result = (PlayerLeftResults) playerLeftResultCode;
                Debug.Log("playerLeft cloudfunction executed successfully, result: " + this.Result.ToString());

                if (this.Result == PlayerLeftResults.Success)
                {
                    if (resultAsJsonObject.TryGetValue("currentRoomState", out object newRoomState))
                    {
                        this.NewRoomState = (string)newRoomState;
                    }
                }
            }
            else
            {
                Debug.LogError("passMike cloudfunction had some unknown error. look in the playfab playstream logs.");
                this.Result = PlayerLeftResults.UnknownError;
            }
        }
    }
    
    
    /// <summary>
    /// Runs any named room function and reports through one shared enum whose codes follow the
    /// layout of the mike and leave tasks.
    /// </summary>
    public class GenericRoomCloudfunctionTask
    {
        public enum GenericCloudFunctionResults
        {
            NotPartOfRoom = 1,
            Success = 2,
            NotAllowed = 3,
            NotTheRightPhase = 4,
            MissingParameters = 5,
            
            InProgress = 98,
            UnknownError = 99,
            TimedOut = 100
        }
        
        public GenericCloudFunctionResults Result;
        public string NewRoomState;

        public IEnumerator ExecuteCloudfunction(string functionName, object functionParameters = null)
        {
            NewRoomState = "";
            
            this.Result = GenericCloudFunctionResults.InProgress;
            ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
            {
                FunctionName = functionName,
                GeneratePlayStreamEvent = true,
            };

            // A caller-supplied parameter object replaces the default entirely, so it has to
            // contain groupID itself when the function expects one.
            if (functionParameters == null)
            {
                cloudScriptRequest.FunctionParameter = new
                {
                    groupID = VoiceChatRoomData.PlayfabSharedGroupID
                };
            }
            else
            {
                cloudScriptRequest.FunctionParameter = functionParameters;
            }
            
            PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, this.ResultCallback, this.ErrorCallback);
            
            // Same 10 second unscaled limit as the other tasks, with no retry.
            float timeout = 10;
            while (this.Result == GenericCloudFunctionResults.InProgress)
            {
                yield return null;

                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    this.Result = GenericCloudFunctionResults.TimedOut;
                    yield break;
                }
            }
        }
        
        private void ErrorCallback(PlayFabError error)
        {
            Debug.LogError("cloudscript had an error: " + error);
            this.Result = GenericCloudFunctionResults.UnknownError;
        }

        private void ResultCallback(ExecuteCloudScriptResult result)
        {
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;

            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                int genericCloudFunctionResultCode = Int32.Parse((string) resultCode);
                Result = (GenericCloudFunctionResults) genericCloudFunctionResultCode;
                Debug.Log("cloudfunction executed successfully, result: " + this.Result.ToString());

                // Only Success copies currentRoomState; other codes leave NewRoomState empty.
                if (Result == GenericCloudFunctionResults.Success)
                {
                    if (resultAsJsonObject.TryGetValue("currentRoomState", out object newRoomState))
                    {
                        NewRoomState = (string)newRoomState;
                    }
                }
            }
            else
            {
                Debug.LogError("cloudfunction had some unknown error. look in the playfab playstream logs.");
                Result = GenericCloudFunctionResults.UnknownError;
            }
        }
    }
    
    
    public class PlayerReadyTask
    {
        /// <summary>
        /// InProgress is 0 as in RegisterPlayerResults, so a returned "0" keeps polling until the
        /// timeout.
        /// </summary>
        public enum PlayerReadyResults
        {
            InProgress = 0,
            MissingParameters = 1,
            Success = 2,
            MutexLockedTryAgain = 3,
            UnknownError = 99,
            TimedOut = 100
        }
        
        public PlayerReadyResults Result;
        public string ReadyPlayersStr;

        public IEnumerator PlayerReady(bool ready)
        {
            // Same retry pattern as RegisterPlayer: only MutexLockedTryAgain pauses two scaled
            // seconds and sends the call again.
            do
            {
                this.Result = PlayerReadyTask.PlayerReadyResults.InProgress;
                ExecuteCloudScriptRequest cloudScriptRequest = new ExecuteCloudScriptRequest()
                {
                    FunctionName = "playerReady",
                    GeneratePlayStreamEvent = true,
                    FunctionParameter = new
                    {
                        groupID = VoiceChatRoomData.PlayfabSharedGroupID,
                        ready = ready ? "true" : "false",
                    }
                };
                PlayFabClientAPI.ExecuteCloudScript(cloudScriptRequest, this.PlayerReadyResultCallback, this.PlayerReadyErrorCallback);
                
                float timeout = 10;
                while (this.Result == PlayerReadyTask.PlayerReadyResults.InProgress)
                {
                    yield return null;

                    timeout -= Time.unscaledDeltaTime;
                    if (timeout <= 0)
                    {
                        this.Result = PlayerReadyTask.PlayerReadyResults.TimedOut;
                        yield break;
                    }
                }

                if (this.Result == PlayerReadyTask.PlayerReadyResults.MutexLockedTryAgain)
                {
                    yield return new WaitForSeconds(2);
                }
            }
            while (this.Result == PlayerReadyTask.PlayerReadyResults.MutexLockedTryAgain);
        }

        private void PlayerReadyResultCallback(ExecuteCloudScriptResult result)
        {
            JsonObject resultAsJsonObject = (JsonObject)result.FunctionResult;
            // Stored whenever the key is present, even when the code is not Success, and never
            // cleared between calls.
            if (resultAsJsonObject.TryGetValue("playerReadyList", out object list))
            {
                ReadyPlayersStr = (string)list;
            }

            if (resultAsJsonObject.TryGetValue("result", out object resultCode))
            {
                int playerReadyResultCode = Int32.Parse((string) resultCode);
                this.Result = (PlayerReadyTask.PlayerReadyResults) playerReadyResultCode;
                return;
            }

            // A reply without a result code maps to UnknownError and ends the retry loop.
            this.Result = PlayerReadyTask.PlayerReadyResults.UnknownError;
        }

        private void PlayerReadyErrorCallback(PlayFabError error)
        {
            // Errors map to UnknownError without logging, and ReadyPlayersStr keeps its previous
            // value.
            this.Result = PlayerReadyTask.PlayerReadyResults.UnknownError;
        }
    }
}
