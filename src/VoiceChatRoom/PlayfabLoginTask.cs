using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace VoiceChatRoom {

    /// <summary>
    /// This task handles the logic for logging into PlayFab as a player.  It first checks to see if the game is already logged in, and
    /// if not, calls Playfab's LoginWithCustomID request.
    /// </summary>
    public class PlayfabLoginTask
    {
        /// <summary>
        /// Tracks whether or not the Login Request succeeded.
        /// </summary>
        public TaskResult Result { get; private set; }
        public string PlayfabID { get; private set; }
        public string Username { get; private set; }

        /// <summary>
        /// Begin the task to login to PlayFab.
        /// It's a co-routine which means it will make a request then wait for an up-to date callback.
        /// </summary>
        /// <param name="username">The Username to Login to PlayFab with.</param>
        /// <returns>Yield this object.</returns>
        public IEnumerator LoginToPlayfab(string username)
        {
            Username = username;

            // An existing PlayFab session is reused, and its ID is read from the static player, so
            // Username is recorded but never sent in that case.
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                Result = TaskResult.Success;
                PlayfabID = PlayFabSettings.staticPlayer.PlayFabId;
                yield break;
            }

            var request = new LoginWithCustomIDRequest();
            request.CustomId = username;
            // CreateAccount makes the first login with an unknown custom ID create a new account
            // rather than fail.
            request.CreateAccount = true;

            Result = TaskResult.InProgress;

            PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnLoginFailure);

            // The timeout is ten unscaled seconds. The loop then exits on its next check without
            // yielding again, and a late callback can still overwrite Result.
            float timeout = 10;

            while (Result == TaskResult.InProgress)
            {
                yield return null;
                timeout -= Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    Result = TaskResult.TimedOut;
                }
            }
        }

        /// <summary>
        /// Callback for the Login Request Success.
        /// </summary>
        /// <param name="result">The Playfab result</param>
        private void OnLoginSuccess(LoginResult result)
        {
            Debug.Log("Logged into PlayFab.");
            // PlayfabID is set only on success, so it stays null after a failure or timeout.
            PlayfabID = result.PlayFabId;
            Result = TaskResult.Success;
        }

        /// <summary>
        /// Callback for the Login Request Failure.
        /// </summary>
        /// <param name="error">The Playfab Error object.</param>
        private void OnLoginFailure(PlayFabError error)
        {
            Debug.Log("Error logging into PlayFab: " + error.ErrorMessage);
            Result = TaskResult.Failed;
        }

        /// <summary>
        /// Used to readily identify the progress of the Login Task.  This is used for a singular Login Task.
        /// </summary>
        public enum TaskResult
        {
            InProgress,
            Success,
            Failed,
            TimedOut
        }
    }

}
