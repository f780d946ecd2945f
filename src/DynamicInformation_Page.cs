using System;
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using static CALMENO.MultiStateMachine<VoiceChatRoom.VoiceChatStates>;

/// <summary>
/// An information page built from JSON: a headline, a text, images (each shown in the page's
/// DynamicInformation_Image with the same ImageID) and links. Closing it (also by ending the InfoPage state)
/// hides it, ends the InfoPage state and raises OnPageClosed; a file that fails to load leaves the page empty.
/// </summary>
public class DynamicInformation_Page : MonoBehaviour
{
    /// <summary>
    /// The page file: image entries are URLs or file names in the data folder; link entries are
    /// texts with link tags.
    /// </summary>
    [Serializable]
    public class PageData
    {
        public string Headline;
        public string Text;
        public string[] Images;
        public string[] Links;
    }

    [SerializeField] private TextMeshProUGUI _headline;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private RectTransform _content;
    [SerializeField] private DynamicInformation_Image[] _images;
    [SerializeField] private DynamicInformation_Link _linkPrefab;
    [SerializeField] private Transform _linksRoot;
    [SerializeField] private Button _closeButton;

    public event Action OnPageClosed;

    private void Awake()
    {
        _closeButton.onClick.AddListener(Close);
        // An open page also closes when something else ends the InfoPage state (Escape in the world).
        AddStatesAction(new[] { VoiceChatRoom.VoiceChatStates.InfoPage }, null, null, null, () => { if (gameObject.activeSelf) Close(); }, this);
    }

    private void OnDestroy()
    {
        RemoveAllStatesActionsWithOwner(this);
    }

    /// <summary>
    /// A bare file name is read from the data folder.
    /// </summary>
    public void ShowJsonURL(string jsonURL)
    {
        gameObject.SetActive(true);
        StartCoroutine(LoadPage(ResolveURL(jsonURL)));
    }

    /// <summary>
    /// Shows the page scrolled to the given position (0, 0 is its top).
    /// </summary>
    public void ShowJsonContent(string jsonContent, int scrollX, int scrollY)
    {
        gameObject.SetActive(true);
        var page = JsonUtility.FromJson<PageData>(jsonContent);
        _headline.text = page.Headline;
        _text.text = page.Text;
        _content.anchoredPosition = new Vector2(scrollX, -scrollY);

        foreach (var image in _images)
        {
            var hasImage = page.Images != null && image.ImageID < page.Images.Length;
            image.gameObject.SetActive(hasImage);
            if (hasImage)
                StartCoroutine(LoadImage(image, ResolveURL(page.Images[image.ImageID])));
        }

        foreach (Transform link in _linksRoot)
            Destroy(link.gameObject);
        foreach (var linkText in page.Links ?? new string[0])
            Instantiate(_linkPrefab, _linksRoot).Initialize(linkText);
    }

    private void Close()
    {
        gameObject.SetActive(false);
        UnSetState(VoiceChatRoom.VoiceChatStates.InfoPage);
        OnPageClosed?.Invoke();
    }

    private static string ResolveURL(string url)
    {
        return url.Contains("://") || Path.IsPathRooted(url) ? url : Path.Combine(Application.dataPath, url);
    }

    private IEnumerator LoadPage(string url)
    {
        var request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError(request.error + " " + url);
            ShowJsonContent("{}", 0, 0);
        }
        else
            ShowJsonContent(request.downloadHandler.text, 0, 0);
    }

    private IEnumerator LoadImage(DynamicInformation_Image image, string url)
    {
        var request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();

        if (request.result != UnityWebRequest.Result.Success)
            Debug.LogError(request.error + " " + url);
        else
            image.SetTexture(DownloadHandlerTexture.GetContent(request));
    }
}
