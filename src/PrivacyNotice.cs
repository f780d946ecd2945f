/*
 * Privacy notice panel tied to the PrivacyNotice state of CALMENO.MultiStateMachine: Show and Hide
 * are handed to it as callbacks for that state, and the close button unsets the state again. Show
 * attaches the four button handlers and activates the panel, while Hide detaches the same handlers
 * and deactivates it. This pairing keeps handlers from being added twice when the panel is shown
 * again.
 */
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine;

public class PrivacyNotice : MonoBehaviour
{
	[SerializeField]
	private Button _closeButton = null;
	[SerializeField]
	private Button _settingsButton = null;
	[SerializeField]
	private Button _privacyNoticeButton = null;
	[SerializeField]
	private Button _garsaVexButton = null;

	private void Start()
	{
		// The panel starts hidden; removing listeners that were never added has no effect.
		Hide();
		CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.AddStatesAction(new VoiceChatRoom.VoiceChatStates[1] { VoiceChatRoom.VoiceChatStates.PrivacyNotice }, null, null, Show, Hide, this);
	}

    private void OnDestroy()
	{
		// Drops every action registered with this owner, so no callback reaches a destroyed panel.
		CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.RemoveAllStatesActionsWithOwner(this);
	}

	public void Show()
	{
		_closeButton.onClick.AddListener(OnCloseButtonPressed);
		_settingsButton.onClick.AddListener(ShowPrivacyPage);
		_privacyNoticeButton.onClick.AddListener(OpenPrivacyNoticeURL);
		_garsaVexButton.onClick.AddListener(OpenGarsaVexURL);
		gameObject.SetActive(true);
	}

	private void OpenPrivacyNoticeURL()
	{
		OpenUrl("https://event-host.example/privacy/");
	}
	private void OpenGarsaVexURL()
	{
		OpenUrl("https://studio.example/");
	}

	public void Hide()
	{
		_closeButton.onClick.RemoveListener(OnCloseButtonPressed);
		_settingsButton.onClick.RemoveListener(ShowPrivacyPage);
		_privacyNoticeButton.onClick.RemoveListener(OpenPrivacyNoticeURL);
		_garsaVexButton.onClick.RemoveListener(OpenGarsaVexURL);
		gameObject.SetActive(false);
	}

	private void OnCloseButtonPressed()
	{
		CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.UnSetState(VoiceChatRoom.VoiceChatStates.PrivacyNotice);
	}

	private void ShowPrivacyPage()
	{
		// The privacy URL is fetched through Unity Analytics; on success it is opened, and on
		// failure the reason is logged as a warning.
		DataPrivacy.FetchPrivacyUrl(OpenUrl, delegate(string reason)
		{
			Debug.LogWarning(string.Format("Failed to get data privacy url: {0}", reason));
		});
	}

	private void OpenUrl(string url)
	{
		Application.OpenURL(url);
	}
}
