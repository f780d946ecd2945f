/*
 * Registers Application.Quit for the Quit state, then sets the Mainmenu state.
 */
using UnityEngine;
using UnityEngine.UI;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom{
    public class TESTER_MainMenu : MonoBehaviour{
        [SerializeField]
        private MainMenu _mainMenu;
        // Use this for initialization
        void Start(){
            AddStatesAction(new[] { VoiceChatStates.Quit }, null, null, Application.Quit, null, this);
            SetState(VoiceChatStates.Mainmenu);
        }
    }
}
