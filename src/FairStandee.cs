/*
 * Loads a booth standee's content from a JSON URL and shows its logo in a horizontal or vertical
 * layout chosen by the image's shape. Initialize shows a loading indicator and starts the chain.
 * The JSON supplies a logo URL and an info JSON name, and a second request downloads the logo
 * texture. When the logo arrives, the previous texture is destroyed, the matching layout gets the
 * info name and the indicator is hidden. Both requests run through one stored coroutine handle, so
 * a new Initialize stops whichever is current.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;



public class FairStandee : MonoBehaviour
{
    [SerializeField] private LoadingIndicator _loadingIndicator = default;

    [Header("Horizontal Elements")]
    [SerializeField] private GameObject _standeeHorizontal = default;
    [SerializeField] private UnityEngine.UI.RawImage _logoHorizontal = default;
    [SerializeField] private DynamicInformation_Holder _infoHolderHorizontal = default;
    
    [Header("Vertical Elements")]
    [SerializeField] private GameObject _standeeVertical = default;
    [SerializeField] private UnityEngine.UI.RawImage _logoVertical = default;
    [SerializeField] private DynamicInformation_Holder _infoHolderVertical = default;

    [Header("Standee Config")]
    [SerializeField] private string _jsonURL = "";

    /// <summary>
    /// Holds whichever request is running now: first the JSON request, then the logo request.
    /// </summary>
    private IEnumerator _loadingCoroutine;
    /// <summary>
    /// Kept so that the next logo to load can destroy it.
    /// </summary>
    private Texture _loadedLogo;
    private FairStandee_Data _fairStandee_Data;
    private MaterialPropertyBlock _propBlock;
    private Renderer _renderer;


    [Serializable]
    public struct FairStandee_Data
    {
        public string LogoURL;
        public string InfoJson;
    } 
        
    void Start()
    {
        // An empty URL leaves the standee waiting for an external Initialize call.
        if (_jsonURL != "")
        {
            Initialize(_jsonURL);
        }
    }


    /// <summary>
    /// The parameter hides the field of the same name, so the URL passed in is used rather than the
    /// serialized one.
    /// </summary>
    public void Initialize(string _jsonURL)
    {
        _loadingIndicator.Show(true);

        // stop old loading task
        if (_loadingCoroutine != null)
            StopCoroutine(_loadingCoroutine);

        // The JSON request is stored like the logo's, so a later call stops whichever is running.
        _loadingCoroutine = LoadJsonData(_jsonURL);
        StartCoroutine(_loadingCoroutine);
    }

    IEnumerator LoadJsonData(string jsonURL)
    {
        Debug.Log("Fetching json content for FairStandee " + jsonURL);

        using UnityWebRequest www = UnityWebRequest.Get(jsonURL);
        yield return www.SendWebRequest();

        // On a failed request nothing further runs, and the indicator stays shown, because only
        // LoadingLogoComplete hides it.
        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError(www.error + ":" + jsonURL);
        }
        else    
        {
            var dataAsJson = www.downloadHandler.text;
            // A parse failure yields an empty struct, and its null LogoURL ends the chain here.
            _fairStandee_Data = LoadStandeeData(dataAsJson);
            if (!string.IsNullOrEmpty(_fairStandee_Data.LogoURL))
            {
                _loadingCoroutine = LoadLogoTexture(_fairStandee_Data.LogoURL);
                StartCoroutine(_loadingCoroutine);
            }
        }
    }

    FairStandee_Data LoadStandeeData(string dataJSON)
    {
        // Starting from a default struct means the catch returns null fields rather than partial
        // data.
        FairStandee_Data _data = new FairStandee_Data();
        try
        {
            _data = JsonUtility.FromJson<FairStandee_Data>(dataJSON);
            return _data;
        }
        catch (Exception e)
        {
            Debug.LogError("json loading error: " + e.Message);
        }
       return _data;
    }

    IEnumerator LoadLogoTexture(string fileToLoad)
    {
        using UnityWebRequest www = UnityWebRequestTexture.GetTexture(fileToLoad);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(www.error);
        }
        else
        {
            Texture loadedTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
            LoadingLogoComplete(loadedTexture);
        }
    }

    void LoadingLogoComplete(Texture loadedTexture)
    {
        // The logo of an earlier call is freed.
        Destroy(_loadedLogo);
        _loadedLogo = loadedTexture;
        // Repeat wrapping and bilinear filtering are set on the downloaded texture itself.
        loadedTexture.wrapMode = TextureWrapMode.Repeat;
        loadedTexture.filterMode = FilterMode.Bilinear;

        // A width not less than the height picks the horizontal layout, so a square counts as
        // horizontal. For example, 512×256 and 300×300 go horizontal, and 256×512 goes vertical.
        if (loadedTexture.width >= loadedTexture.height)
        {
            _infoHolderHorizontal.SetInfoPageJsonFilename(_fairStandee_Data.InfoJson);
            _standeeHorizontal.SetActive(true);
            _standeeVertical.SetActive(false);
            _logoHorizontal.texture = loadedTexture;
            // A white tint shows the texture unaltered, because RawImage multiplies the texture by
            // its color.
            _logoHorizontal.color = Color.white;
        }
        else
        {
            _infoHolderVertical.SetInfoPageJsonFilename(_fairStandee_Data.InfoJson);
            _standeeHorizontal.SetActive(false);
            _standeeVertical.SetActive(true);
            _logoVertical.texture = loadedTexture;
            _logoVertical.color = Color.white;
        }
        _loadingIndicator.Hide(false);
    }


    void SetMaterialProperty(GameObject gameObject, string property, Color value)
    {
        // The block and renderer fields are replaced on every call.
        _propBlock = new MaterialPropertyBlock();
        _renderer = gameObject.GetComponent<Renderer>();

        // Reading the renderer's current block first carries its other values into every per-slot
        // block.
        _renderer.GetPropertyBlock(_propBlock);
        _propBlock.SetColor(property, value);

        var materialIndices = new System.Collections.Generic.List<int>();
        var materials = new System.Collections.Generic.List<Material>();
        _renderer.GetMaterials(materials);

        // Only material slots whose shader is named KISS/CustomizableColor receive the color;
        // other slots are left as they are.
        for (int i = 0; i < materials.Count; i++)
            if (materials[i].shader.name == "KISS/CustomizableColor")
            {
                materialIndices.Add(i);
            }

        if (materialIndices.Count > 0)
        {
            for (int i = 0; i < materialIndices.Count; i++)
            {
                _renderer.SetPropertyBlock(_propBlock, materialIndices[i]);
            }
        }
    }
}
