/*
 * Shows a help page while the Help state is set and hides it otherwise, using a registration made
 * in Start with the shared state machine and removed in OnDestroy. Show subscribes to the page's
 * close event and loads the configured JSON URL. Closing the page clears the Help state; it does
 * not hide the panel directly.
 */
using UnityEngine;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

namespace VoiceChatRoom
{
    public class HelpPanel : MonoBehaviour
    {
        [SerializeField]
        private DynamicInformation_Page _infoPage;

        [SerializeField]
        private string _helpJsonURL;

        void Start()
        {
            Hide();
            AddStatesAction( 
                new VoiceChatStates[]{VoiceChatStates.Help}
                , null, null
                , Show    // all 
                , Hide   // none
                , this
                );
        }

        void OnDestroy()
        {
            RemoveAllStatesActionsWithOwner(this);
        }

        public void Show()
        {
            // The handler is attached on each Show and detached in Hide, so the subscription lasts
            // only while the panel is visible.
            _infoPage.OnPageClosed += OnCloseButtonPressed;
            gameObject.SetActive(true);
            
            if (_helpJsonURL != null)
            {
                _infoPage.ShowJsonURL(_helpJsonURL);
            }else{
                Debug.LogError("No help page URL defined");
            }
        }

        public void Hide()
        {
            _infoPage.OnPageClosed -= OnCloseButtonPressed;
            gameObject.SetActive(false);
        }

        private void OnCloseButtonPressed()
        {
            Debug.Log("Close ");
            UnSetState(VoiceChatStates.Help);
        }
    }
}
