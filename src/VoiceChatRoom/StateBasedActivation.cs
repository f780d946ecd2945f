/*
 * Shows or hides one configured GameObject according to three inspector lists of states. Start
 * passes these lists to the state machine as its first three arguments, with empty lists passed as
 * null and Show and Hide as the callbacks. The bool that AddStatesAction returns sets the initial
 * visibility: true shows the object, false hides it.
 */
using UnityEngine;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom
{
    public class StateBasedActivation : MonoBehaviour
    {
        [SerializeField]
        private VoiceChatStates[] _activateIfALLOfTheseStatesAreSET;
        
        [SerializeField]
        private VoiceChatStates[] _activateIfNONEOfTheseStatesAreSET;

        [SerializeField]
        private VoiceChatStates[] _activateIfANYOfTheseStatesAreSET;

        [SerializeField]
        private GameObject _gameobjectToActivate;

        // Use this for initialization
        void Start()
        {
            // ensure that the gameobject is to be controlled
            if ( _gameobjectToActivate == null )
            {
                // A missing target only logs a warning; Start still goes on to register and to
                // call Show or Hide on it.
                Debug.LogWarning("StateBasedActivation is missing a gameobject to control", this);
            }

            // execute state based actions
            if ( AddStatesAction(_activateIfALLOfTheseStatesAreSET.Length == 0 ? null : _activateIfALLOfTheseStatesAreSET
                                , _activateIfNONEOfTheseStatesAreSET.Length == 0 ? null : _activateIfNONEOfTheseStatesAreSET
                                , _activateIfANYOfTheseStatesAreSET.Length == 0 ? null : _activateIfANYOfTheseStatesAreSET
                                , Show, Hide, this) )
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        void OnDestroy()
        {
            // Removes the callbacks so the state machine no longer calls into this destroyed
            // component.
            RemoveAllStatesActionsWithOwner(this);
        }

        void Show()
        {
            _gameobjectToActivate.SetActive(true);
        }

        void Hide()
        {
            _gameobjectToActivate.SetActive(false);
        }
    }
}
