/*
 * Shows a darkening overlay for four states: Popup, Options, Login and RoomSelection. Each state
 * has its own state-machine registration whose callbacks call Show and Hide, and all of them are
 * removed in OnDestroy.
 */
using UnityEngine;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom
{
    public class PopupBackgroundDarken : MonoBehaviour
    {
        [SerializeField]
        private GameObject _darkenBackground;

        // Use this for initialization
        void Start()
        {
            // Starts through Hide, which already consults the current states, so a listed state
            // set before Start keeps the overlay on.
            Hide();
            // Each registration is separate; Hide keeps the darkening while another listed state is
            // still set.
            AddStatesAction( new VoiceChatStates[]{VoiceChatStates.Popup}
                , null, null
                , () =>{ Show(); }    // all 
                , Hide   // none
                , this);

            AddStatesAction( new VoiceChatStates[]{VoiceChatStates.Options}
                , null, null
                , () =>{ Show(false); }    // all 
                , Hide   // none
                , this);

            AddStatesAction( new VoiceChatStates[]{VoiceChatStates.Login}
                , null, null
                , () =>{ Show(false); }     // all 
                , Hide   // none
                , this);

            AddStatesAction( new VoiceChatStates[]{VoiceChatStates.RoomSelection}
                , null, null
                , () =>{ Show(false); }    // all 
                , Hide   // none
                , this);
        }

        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

        void Show(bool blurred = true)
        {
            _darkenBackground.SetActive(true);
        }

        void Hide()
        {
            // The states named here must match those registered in Start, or clearing one of them
            // could switch the overlay off while an unlisted state is still set.
            _darkenBackground.SetActive(IsAnyStateSet(VoiceChatStates.Popup, VoiceChatStates.Options, VoiceChatStates.Login, VoiceChatStates.RoomSelection));
        }
    }
}
