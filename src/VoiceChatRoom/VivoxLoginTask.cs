/*
 * Logs the local user into Vivox as a coroutine, and returns Success at once if VivoxVoiceManager
 * already reports LoggedIn. Otherwise it stores the display name and ID on the manager, has
 * GenerateVivoxTokenTask sign the generated login claim, and calls ExecuteLogin with the token.
 * The manager's logged-in and logged-out events set Result, which the loop polls each frame for up
 * to ten unscaled seconds.
 */
using System.Collections;
using VivoxUnity;

namespace VoiceChatRoom {

    /// <summary>
    /// This task coordinates logging into Vivox Voice Service. It will generate a login claim, request that it gets signed by the PlayFab Server,
    /// and then login.  You must provide the username used to log in.
    /// </summary>
    internal class VivoxLoginTask
    {
        public enum TaskResult
        {
            InProgress,
            Success,
            Failed,
            TimedOut
        }

        public TaskResult Result { get; private set; }

        public IEnumerator LoginToVivox(string displayName, string uniqueID)
        {
            var vivox = VivoxVoiceManager.Instance;

            if (vivox.LoginState == LoginState.LoggedIn)
            {
                Result = TaskResult.Success;
                yield break;
            }
            
            vivox.SetLoginData(displayName, uniqueID);

            string loginClaim = vivox.GenerateLoginClaim();

            var playfabGenerateTokenTask = new GenerateVivoxTokenTask();
            yield return playfabGenerateTokenTask.GenerateVivoxToken(loginClaim);
            // Returns before subscribing to any event, so this path leaves nothing to unsubscribe.
            if (playfabGenerateTokenTask.Result != GenerateVivoxTokenTask.GenerateVivoxTokenResults.Success)
            {
                Result = TaskResult.Failed;
                yield break;
            }

            // Subscribing before ExecuteLogin means an event raised during that call is not
            // missed.
            vivox.OnUserLoggedInEvent += VivoxOnOnUserLoggedInEvent;
            vivox.OnUserLoggedOutEvent += VivoxOnOnUserLoggedOutEvent;
            // Set before ExecuteLogin, so a Success or Failed raised during that call is not
            // overwritten afterwards.
            Result = TaskResult.InProgress;
            vivox.ExecuteLogin(playfabGenerateTokenTask.Token);
            float timeout = 10;
            while (Result == TaskResult.InProgress)
            {
                yield return null;
                timeout -= UnityEngine.Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    Result = TaskResult.TimedOut;
                }
            }
            // Unsubscribed on every path that reached the loop, timeout included, so later login
            // or logout events no longer change this finished task.
            vivox.OnUserLoggedInEvent -= VivoxOnOnUserLoggedInEvent;
            vivox.OnUserLoggedOutEvent -= VivoxOnOnUserLoggedOutEvent;
        }

        void VivoxOnOnUserLoggedInEvent()
        {
            Result = TaskResult.Success;
        }

        void VivoxOnOnUserLoggedOutEvent()
        {
            Result = TaskResult.Failed;
        }
    }
}
