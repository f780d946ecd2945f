/*
 * Keeps a panel of member entries matched to the voice chat player list, and shows the panel only
 * while the InsideRoom state is active. Each player list update grows or shrinks the entry list to
 * the new count, then re-initializes every entry by position. Look changes go to the entry with
 * the matching PlayfabID, and each frame every entry refreshes its info. Subscriptions made in
 * Start are undone in OnDestroy.
 */
using System.Collections.Generic;
using CALMENO;
using UnityEngine;

namespace VoiceChatRoom
{
    public class VoiceChatRoomMemberList : MonoBehaviour
    {
        [SerializeField] private Transform UserInfoPanel;
        [SerializeField] private VoiceChatRoomMemberEntry MemberDebugPanelPrefab;

        private List<VoiceChatRoomMemberEntry> _memberEntries = new ();

        private void Start()
        {
            Hide();
            // Show and Hide are registered for the InsideRoom state with this as owner, which lets
            // OnDestroy remove them in one call.
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new []{VoiceChatStates.InsideRoom}, null, null, Show, Hide, this);
            // These are static events, so the handlers still run while the panel object is
            // inactive.
            VoiceChatManager.OnPlayerListUpdated += VoiceChatManagerOnOnPlayerListUpdated;
            VoiceChatManager.OnPlayerLookChanged += VoiceChatManagerOnOnPlayerLookChanged;
        }

        private void OnDestroy()
        {
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
            VoiceChatManager.OnPlayerListUpdated -= VoiceChatManagerOnOnPlayerListUpdated;
            VoiceChatManager.OnPlayerLookChanged -= VoiceChatManagerOnOnPlayerLookChanged;
        }

        /// <summary>
        /// Linear search; only the first entry with a matching ID is updated, and unknown IDs are
        /// ignored.
        /// </summary>
        private void VoiceChatManagerOnOnPlayerLookChanged(string playfabID, string lookString)
        {
            for (var i = 0; i < _memberEntries.Count; i++)
            {
                if (_memberEntries[i].PlayfabID == playfabID)
                {
                    _memberEntries[i].SetLook(lookString);
                    return;
                }
            }
        }

        private void VoiceChatManagerOnOnPlayerListUpdated(List<PlayerData> newPlayerList)
        {
            // Entries are reused by position, not by player. With 3 entries and 5 players, 2 more
            // are instantiated; with 5 entries and 2 players, the last 3 are destroyed.
            if (newPlayerList.Count > _memberEntries.Count)
            {
                var toAdd = newPlayerList.Count - _memberEntries.Count;
                {
                    for (var i = 0; i < toAdd; i++)
                    {
                        var memberEntry = Instantiate(MemberDebugPanelPrefab, UserInfoPanel);
                        _memberEntries.Add(memberEntry);
                    }
                }
            }
            else if (newPlayerList.Count < _memberEntries.Count)
            {
                var toRemove = _memberEntries.Count - newPlayerList.Count;
                {
                    for (var i = 0; i < toRemove; i++)
                    {
                        // Removing from the end keeps the remaining indices unchanged.
                        Destroy(_memberEntries[^1].gameObject);
                        _memberEntries.RemoveAt(_memberEntries.Count - 1);
                    }
                }
            }

            // After resizing both lists have equal counts, so index i is valid in each.
            for (var i = 0; i < newPlayerList.Count; i++)
            {
                _memberEntries[i].Initialize(newPlayerList[i]);
            }
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Show()
        {
            gameObject.SetActive(true);
        }

        private void Update()
        {
            // Runs only while the panel is shown, because Unity skips Update on inactive objects.
            for (var i = 0; i < _memberEntries.Count; i++)
            {
                _memberEntries[i].UpdateInfo();
            }
        }
    }
}
