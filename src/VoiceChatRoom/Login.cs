/*
 * Runs the voice-chat login screen from the shared VoiceChatStates machine. Start registers Show,
 * Hide, LoggingIn and LoginFailed as state actions, and OnDestroy removes them by owner. Show
 * reads the stored name for the current debug profile. When a name exists, it sets LoginInProgress
 * and starts LoginCoroutine. The coroutine signs in to PlayFab with a per-profile ID kept in
 * PlayerPrefs, then to Vivox with the name and the returned PlayFab ID. It ends by replacing
 * LoginInProgress with LoginFailed or LoginSuccessful, and the back and retry buttons either leave
 * Login or run the coroutine again.
 */
using System;
using System.Collections;
using Basics;
using CALMENO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities.Localization;
using Debug = UnityEngine.Debug; 

namespace VoiceChatRoom
{
    public class Login : MonoBehaviour
    {
        [SerializeField]
        private GameObject _buttonArea;
        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private Button _retryButton;
        
        [SerializeField] 
        private GameObject _background;
        [SerializeField] 
        private GameObject _progressArea;
        [SerializeField] 
        private GameObject _resultArea;
        [SerializeField]
        private TextMeshProUGUI _loginResultLabel;
        
        
        void Start()
        {
            // Starts hidden so the panel appears only through the Login state action registered
            // below; the RemoveListener calls in Hide do nothing when no listener was added yet.
            Hide();
            
            // Pairs Show with Hide for the Login state; passing this as owner lets OnDestroy
            // remove every registration made here in one call.
            MultiStateMachine<VoiceChatStates>.AddStatesAction(
                new VoiceChatStates[] { VoiceChatStates.Login },
                new VoiceChatStates[] { VoiceChatStates.Introduction },
                null,
                Show, 
                Hide, 
                this);
            
            // LoggingIn only switches panels; its state pair is reached because Show and the retry
            // handler set LoginInProgress before starting the coroutine.
            MultiStateMachine<VoiceChatStates>.AddStatesAction(
                new VoiceChatStates[] { VoiceChatStates.Login, VoiceChatStates.LoginInProgress },
                null,
                null,
                LoggingIn, 
                null, 
                this);
            
            MultiStateMachine<VoiceChatStates>.AddStatesAction(
                new VoiceChatStates[] { VoiceChatStates.Login, VoiceChatStates.LoginFailed },
                null,
                null,
                LoginFailed, 
                null, 
                this);
        }

        void OnDestroy()
        {
            // Drops the callbacks registered in Start so the static state machine holds no
            // delegates bound to this destroyed component.
            MultiStateMachine<VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
        }

        private void Hide()
        {
            // Listeners are removed here and added in Show, so each Show/Hide cycle adds and
            // removes them once instead of stacking click handlers.
            _backButton.onClick.RemoveListener(OnBackButtonClicked);
            _retryButton.onClick.RemoveListener(OnRetryButtonClicked);
            
            // Deactivating the object also stops any LoginCoroutine still running on it, because
            // Unity halts coroutines on inactive objects.
            gameObject.SetActive(false);
            _background.SetActive(false);
        }

        private void Show()
        {
            _backButton.onClick.AddListener(OnBackButtonClicked);
            _retryButton.onClick.AddListener(OnRetryButtonClicked);
            
            gameObject.SetActive(true);
            _background.SetActive(true);
            _progressArea.SetActive(false);
            _resultArea.SetActive(false);
            _buttonArea.SetActive(false);

            // The debugprofile argument is appended to every PlayerPrefs key, so each profile
            // keeps its own name and login ID; with profile "2" the name key is "Name2".
            string profile = HelperFunctions.GetArg("debugprofile");
            string username = PlayerPrefs.GetString("Name" + profile, null);
            
            if (!string.IsNullOrEmpty(username))
            {
                MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.LoginInProgress);
                StartCoroutine(LoginCoroutine(username));
                return;
            }

            Debug.LogError("Failed to login: No username found in playerprefs");
            // With no stored name the login cannot start, so the Login state is dropped instead of
            // showing the failure layout.
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Login);
        }
        
        
        private void OnBackButtonClicked()
        {
            _resultArea.SetActive(false);
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Login);
        }
        
        private void OnRetryButtonClicked()
        {
            _resultArea.SetActive(false);
            // Signs in again with the stored name; LoginFailed is cleared so a second failure
            // shows the failure layout anew.
            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.LoginFailed);
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.LoginInProgress);
            // Reads the stored name again rather than reusing the value found in Show.
            StartCoroutine(LoginCoroutine(PlayerPrefs.GetString("Name" + HelperFunctions.GetArg("debugprofile"), null)));
        }
        
        private void LoggingIn()
        {
            _progressArea.SetActive(true);
            _resultArea.SetActive(false);
            _buttonArea.SetActive(false);
        }
        
        private void LoginFailed()
        {
            _resultArea.SetActive(true);
            _buttonArea.SetActive(true);
            _loginResultLabel.text = Localizer.Instance["LoginFailed_Default"];
        }

        
        private IEnumerator LoginCoroutine(string username)
        {
            string profile = HelperFunctions.GetArg("debugprofile");

            string playfabLoginID;
            // The login ID is created once per profile and saved at once with PlayerPrefs.Save, so
            // later sessions sign in with the same ID.
            if (PlayerPrefs.HasKey("PlayfabLoginID" + profile))
            {
                playfabLoginID = PlayerPrefs.GetString("PlayfabLoginID" + profile);
            }
            else
            {
                playfabLoginID = Guid.NewGuid().ToString();
                PlayerPrefs.SetString("PlayfabLoginID" + profile, playfabLoginID);
                PlayerPrefs.Save();
            }
            
            // Login to Playfab
            PlayfabLoginTask playfabLoginTask = new PlayfabLoginTask();
            // Yields the task's own coroutine, so its Result is checked only after it has finished
            // or timed out.
            yield return playfabLoginTask.LoginToPlayfab(playfabLoginID);
            
            if (playfabLoginTask.Result == PlayfabLoginTask.TaskResult.Failed || playfabLoginTask.Result == PlayfabLoginTask.TaskResult.TimedOut)
            {
                // LoginInProgress is cleared before LoginFailed is set, leaving Login and
                // LoginFailed, the pair the LoginFailed action is registered on.
                MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.LoginInProgress);
                MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.LoginFailed);
                yield break;
            }
            
            VoiceChatRoomData.LocalPlayerPlayfabID = playfabLoginTask.PlayfabID;
            Debug.Log("Logged in as playfab id " + VoiceChatRoomData.LocalPlayerPlayfabID);

            VivoxVoiceManager.Instance.Muted = true;

            // Login to Vivox
            VivoxLoginTask vivoxLoginTask = new VivoxLoginTask();
            // Vivox login takes the PlayFab ID, so it runs only after the PlayFab step has not
            // failed or timed out.
            yield return vivoxLoginTask.LoginToVivox(username, playfabLoginTask.PlayfabID);
            
            if (vivoxLoginTask.Result == VivoxLoginTask.TaskResult.Failed || vivoxLoginTask.Result == VivoxLoginTask.TaskResult.TimedOut)
            {
                MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.LoginInProgress);
                MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.LoginFailed);
                yield break;
            }

            MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.LoginInProgress);
            MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.LoginSuccessful);
        }
    }
}
