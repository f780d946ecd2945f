/*
 * Mirrors the voice chat player list as debug panels. On each list update it grows or shrinks a
 * pool of panel instances to the list's length, then binds every panel to the player at its index.
 * Each frame every panel refreshes its info, and the object is shown only in the InsideRoom state.
 */
using System.Collections.Generic;
using CALMENO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace VoiceChatRoom
{
    public class VoiceChatRoomMemberListDebug : MonoBehaviour
    {
        [SerializeField] private Transform UserInfoPanel;
        [SerializeField] private VoiceChatRoomMemberDebug MemberDebugPanelPrefab;

        List<VoiceChatRoomMemberDebug> _memberDebugObjects = new List<VoiceChatRoomMemberDebug>();
        
        void Start()
        {
            // Starts hidden until the state callbacks registered below show it.
            Hide();
            MultiStateMachine<VoiceChatStates>.AddStatesAction(new[] { VoiceChatStates.InsideRoom }, null, null, Show, Hide, this);
            VoiceChatManager.OnPlayerListUpdated += VoiceChatManagerOnOnPlayerListUpdated;
        }

        private void OnDestroy()
        {
            // Unregisters both static hooks so neither can call into a destroyed object.
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
            VoiceChatManager.OnPlayerListUpdated -= VoiceChatManagerOnOnPlayerListUpdated;
        }
        void VoiceChatManagerOnOnPlayerListUpdated(List<PlayerData> newPlayerList)
        {

            // Panels are only added or removed at the end, so existing ones are reused. For
            // example, 3 panels and 5 players instantiate 2, while 5 panels and 2 players destroy
            // the last 3.
            if (newPlayerList.Count > _memberDebugObjects.Count)
            {
                var numberOfItemsToInsantiate = newPlayerList.Count - _memberDebugObjects.Count;
                for (int i = 0; i < numberOfItemsToInsantiate; i++)
                {
                    var memberDebugPanelObject = Instantiate(MemberDebugPanelPrefab, UserInfoPanel);
                    _memberDebugObjects.Add(memberDebugPanelObject);
                }
            } 
            else if(newPlayerList.Count < _memberDebugObjects.Count)
            {
                var numberOfItemsToDestroy = _memberDebugObjects.Count - newPlayerList.Count;
                for (int i = 0; i < numberOfItemsToDestroy; i++)
                {
                    Destroy(_memberDebugObjects[_memberDebugObjects.Count - 1].gameObject);
                    _memberDebugObjects.RemoveAt(_memberDebugObjects.Count - 1);
                }
            }
            

            // After resizing, the counts match, so panel i is always bound to player i.
            for (int i = 0; i < newPlayerList.Count; i++)
            {
                _memberDebugObjects[i].Initialize(newPlayerList[i]);
            }
        }

        void Hide()
        {
            gameObject.SetActive(false);
        }

        void Show()
        {
            gameObject.SetActive(true);
        }
        
        void Update()
        {
            // Unity skips Update while the object is inactive, but the event subscription stays,
            // so panels keep resizing while hidden.
            for (int i = 0; i < _memberDebugObjects.Count; i++)
            {
                _memberDebugObjects[i].UpdateInfo();
            }
        }
    }
}
