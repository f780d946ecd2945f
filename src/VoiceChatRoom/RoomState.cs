using UnityEngine;

namespace VoiceChatRoom
{
    /// <summary>
    /// Per-player info tied to the PlayFab account ID.
    /// </summary>
    public struct PlayerData
    {
        public string DisplayName;
        public string PlayfabID;
        public string CharacterLook;
        public bool ReadyFlag;
    }

    #region obsolete

    [System.Serializable]
    public struct RoomState
    {
        public RoomPhase Phase;
        /// <summary>
        /// Seconds-based timestamps kept in uint.
        /// </summary>
        public uint StartTime; // timestamp in seconds when the current step started
    
        public string CurrentPlayer;
        public RoomPlayerState CurrentPlayerState;
        public uint CurrentStartTime; // timestamp in seconds when the current step started (mike, feedback...)
        public string CurrentFeedbackPlayer;
    }
    #endregion
}
