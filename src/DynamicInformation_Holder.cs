/*
 * Interactable that opens the scene's info page. It holds a JSON file name, preloaded JSON text,
 * or both. When triggered, it records an analytics event, shows what it holds on the page, and
 * switches the voice chat state to InfoPage.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class DynamicInformation_Holder : MonoBehaviour, ISimpleInteractableObject
{
    [SerializeField]
    private string _jsonURL = "";
    private string _jsonContent = "";
    private string _analyticsEventID = "";

    public void SetInfoPageJsonFilename(string jsonURL)
    {
        _jsonURL = jsonURL;
        // The analytics ID is the file name without folder or extension, for example
        // "pages/booth.json" gives "booth".
        _analyticsEventID = System.IO.Path.GetFileNameWithoutExtension(jsonURL);
    }

    /// <summary>
    /// Leaves _jsonURL unchanged, so a URL set in the Inspector is still shown after this content.
    /// </summary>
    public void SetInfoPageJsonContent(string jsonContent, string jsonURL)
    {
        _jsonContent = jsonContent;
        _analyticsEventID = System.IO.Path.GetFileNameWithoutExtension(jsonURL);
    }

    public void ShowInfoPage()
    {
        // The true argument includes inactive objects, so a hidden page can still be found.
        DynamicInformation_Page page = Object.FindObjectOfType<DynamicInformation_Page>(true);
        if (page == null)
        {
            Debug.LogError("No Info Page found in scene");
            return;
        }

        if (!string.IsNullOrEmpty(_analyticsEventID))
        {
            Analytics.CustomEvent("InfoPageClicked", new Dictionary<string, object>
                {
                    {"ID", _analyticsEventID },
                });
        }

        // When both content and URL are set, both go to the page, content first.
        if (!string.IsNullOrEmpty(_jsonContent))
        {
            page.ShowJsonContent(_jsonContent, 0, 0);
        }

        if (!string.IsNullOrEmpty(_jsonURL))
        {
            page.ShowJsonURL(_jsonURL);
        }

        CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>.SetState(VoiceChatRoom.VoiceChatStates.InfoPage);
    }

    public void TriggerAction()
    {
        ShowInfoPage();
    }
}
