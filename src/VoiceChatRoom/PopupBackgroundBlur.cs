/*
 * Toggles a blur background through a registration whose first array holds one element, the enum's
 * default value, and whose second array holds CharacterDesigner. ShowMainmenuBG and HideMainmenuBG
 * are its two callbacks, and both set the canvas sorting order to 0.
 */
using UnityEngine;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom
{
    public class PopupBackgroundBlur : MonoBehaviour
    {
        [SerializeField]
        private GameObject _blurBackground;

        // Use this for initialization
        void Start()
        {
            // Starts hidden until the registration calls ShowMainmenuBG.
            HideMainmenuBG();
            VoiceChatStates[] activeStates = new VoiceChatStates[1];
            VoiceChatStates[] unactiveStates = {VoiceChatStates.CharacterDesigner};
            AddStatesAction(activeStates, unactiveStates, null, ShowMainmenuBG, HideMainmenuBG, this);
        }

        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

        void ShowMainmenuBG()
        {
            _blurBackground.SetActive(true);
            GetComponent<Canvas>().sortingOrder = 0;
        }

        void HideMainmenuBG()
        {
            GetComponent<Canvas>().sortingOrder = 0;
            _blurBackground.SetActive(false);
        }
    }
}
