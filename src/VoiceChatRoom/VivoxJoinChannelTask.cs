/*
 * Joins a Vivox text-and-audio channel as a coroutine, using a channel-specific token signed
 * through PlayFab. JoinChannel builds a join claim for the channel name and waits on
 * GenerateVivoxTokenTask. It then asks VivoxVoiceManager to join with the token and checks the
 * session's ChannelState each frame. A token failure, a null session, or any state other than
 * Connecting or Connected gives Failed, and after 15 unscaled seconds the result is TimedOut.
 */
using System.Collections;
using VivoxUnity;

namespace VoiceChatRoom {

    /// <summary>
    /// This task coordinates joining a Vivox Channel in the Voice Chat Service.  If it completes successfully, you can interact with the 
    /// ChannelSession, which provides functionality surrounding the communication channel itself.
    /// </summary>
    internal class VivoxJoinChannelTask
    {
        public enum TaskResult
        {
            InProgress,
            Success,
            Failed,
            TimedOut
        }

        public TaskResult Result { get; private set; }
        /// <summary>
        /// Assigned as soon as the join call returns, so it is set even when the connection later
        /// fails.
        /// </summary>
        public IChannelSession ChannelSession { get; private set; }

        public IEnumerator JoinChannel(string channelName)
        {
            var vivox = VivoxVoiceManager.Instance;
            string joinChannelClaim = vivox.GenerateJoinClaim(channelName);

            var playfabGenerateTokenTask = new GenerateVivoxTokenTask();
            yield return playfabGenerateTokenTask.GenerateVivoxToken(joinChannelClaim);
            if (playfabGenerateTokenTask.Result != GenerateVivoxTokenTask.GenerateVivoxTokenResults.Success)
            {
                Result = TaskResult.Failed;
                yield break;
            }
            ChannelSession = vivox.JoinChannel(channelName, ChannelType.NonPositional,
                VivoxVoiceManager.ChatCapability.TextAndAudio, playfabGenerateTokenTask.Token);
            if (ChannelSession == null)
            {
                Result = TaskResult.Failed;
                yield break;
            }

            // Set only after the early exits; a new task already reads InProgress, because that is
            // the enum's zero value.
            Result = TaskResult.InProgress;

            float timeout = 15;
            while (Result == TaskResult.InProgress)
            {
                yield return null;
                // Connecting counts as still waiting, while any other state, such as Disconnected,
                // ends the wait with Failed.
                if (ChannelSession.ChannelState == ConnectionState.Connected)
                {
                    Result = TaskResult.Success;
                }
                else if (ChannelSession.ChannelState != ConnectionState.Connecting)
                {
                    Result = TaskResult.Failed;
                }
                timeout -= UnityEngine.Time.unscaledDeltaTime;
                if (timeout <= 0)
                {
                    Result = TaskResult.TimedOut;
                }
            }
        }
    }
}
