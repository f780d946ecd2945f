/*
 * Writes one member's name, online status, mute flag and speech detection to a debug text by
 * looking up the member in the current Vivox transmitting session. Initialize must supply the
 * PlayerData before UpdateInfo is called.
 */
using TMPro;
using UnityEngine;
using VivoxUnity;

namespace VoiceChatRoom
{
    public class VoiceChatRoomMemberDebug : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI DebugInfoText;

        private PlayerData _playerData;

        public void Initialize(PlayerData playerData)
        {
            _playerData = playerData;
        }

        public void UpdateInfo()
        {
            bool isOnline = false;
            bool isMuted = false;
            float talkingAmount = 0;
            VivoxVoiceManager vvm = VivoxVoiceManager.Instance;
            if (vvm.TransmittingSession != null)
            {
                foreach (var participant in vvm.TransmittingSession.Participants)
                {
                    // Participants are matched by account name against the PlayfabID; if several
                    // match, the last one's values are kept.
                    if (participant.Account.Name == _playerData.PlayfabID)
                    {
                        isOnline = true;
                        isMuted = participant.IsMutedForAll;
                        talkingAmount = participant.SpeechDetected ? 1 : 0;
                    }
                }
            }
            string displayText = _playerData.DisplayName + " (" + (isOnline ? "online" : "offline") + ")";
            if (isOnline)
            {
                // An online member shows as, for example, "Name (online)" followed by " muted:
                // False voiceLevel: 1"; voiceLevel is only ever 0 or 1.
                displayText += $"\n muted: {isMuted} voiceLevel: {talkingAmount}";
            }
            DebugInfoText.text = displayText;
        }
    }
}
