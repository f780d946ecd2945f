/*
 * Builds a booth at this spot from JSON. Initialize deserializes a FairBooth_Data, instantiates
 * the prefab that its type ID selects as a child, and feeds the booth's setters. It then downloads
 * the logo, and if the download fails it uses the "missingImage" resource instead.
 * SpawnRandomBooth builds a booth with a random model and colour and fixed sample staff data. The
 * two nested structs are the JSON shapes that FairBooth also reads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class FairBoothSpawner : MonoBehaviour
{
    #region Variables

    [Header("Booth Models")]
    [SerializeField]
    FairBooth[] _boothModelPrefabs;

    /// <summary>
    /// The booth currently spawned. Initialize replaces it, and the logo callback writes into it.
    /// </summary>
    FairBooth _booth;

    [Header("Booth Config")]
    [SerializeField]
    TextAsset _boothConfigFile;

    IEnumerator _loadingCoroutine = null;

    #endregion

    #region Initialization

    /// <summary>
    /// Without a config asset nothing happens here.
    /// </summary>
    public void Initialize()
    {
        if (_boothConfigFile != null)
        {
            Initialize(_boothConfigFile.text);
        }
    }

    public void Initialize(string jsonContent)
    {
        // Hidden before parsing, so the spawner's own mesh stays hidden even when the JSON fails.
        GetComponent<MeshRenderer>().enabled = false;

        if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);

        FairBoothSpawner.FairBooth_Data _boothConfigObject;
        try
        {
            _boothConfigObject = JsonUtility.FromJson<FairBoothSpawner.FairBooth_Data>(jsonContent);

        }
        catch
        {
            Debug.LogError("FairBoothSpawner: could not load jsonContent", this.gameObject);
            return;
        }

        var staffLooks = new string[] { _boothConfigObject.BoothStaff1Look, _boothConfigObject.BoothStaff2Look };
        
        // BoothTypeID counts from 1; it selects _boothModelPrefabs[BoothTypeID - 1]. The booth of an
        // earlier call makes way for it.
        if (_booth != null) Destroy(_booth.gameObject);
        _booth = Instantiate(_boothModelPrefabs[_boothConfigObject.BoothTypeID - 1], transform);
        // Info holders come first so that the analytics ID is ready for the staff comments.
        _booth.SetInfoHolderData(_boothConfigObject.BoothInfoJson);
        _booth.SetBannerText(_boothConfigObject.BoothTitle);
        _booth.SetStaffData(staffLooks, _boothConfigObject.StaffComments);
        _booth.SetBoothColorID(_boothConfigObject.BoothColorID - 1);

        if (_boothConfigObject.BoothLogoURL != "")
        {
            _loadingCoroutine = LoadLogoTexture(_boothConfigObject.BoothLogoURL);
            StartCoroutine(_loadingCoroutine);
        }
        else
        {
            _booth.SetLogoColor(Color.clear);
        }

        // Only a successful parse reaches this activation; a JSON error returns earlier.
        gameObject.SetActive(true);
    }

    public void SpawnRandomBooth()
    {
        FairBoothSpawner.FairBooth_StaffComments[] fairBoothComments =
        {
            new FairBoothSpawner.FairBooth_StaffComments
            {
                StaffID = 0,
                AudioURL = "https://media.example/kiss/hello-female_01.mp3",
                Text = "Hallo, Platzhalter"
            }
        };

        // Integer Random.Range excludes its maximum, so model IDs run from 0 to 8 and colour IDs
        // from 0 to 15. These are already zero-based, unlike the config IDs in Initialize.
        var boothModelID = Random.Range(0, 9);
        var boothColorID = Random.Range(0, 16);

        // A single look fills only slot 0, so the second staff character stays hidden and the one
        // comment (StaffID 0) goes to the first.
        var staffLooks = new string[] { "4,5,7,1,1,4,2,1,1,3,8,6,6,0,4" };
        _booth = Instantiate(_boothModelPrefabs[boothModelID], transform);
        _booth.SetBoothColorID(boothColorID);
        _booth.SetInfoHolderData("information_cats.json");
        _booth.SetStaffData(staffLooks, fairBoothComments);
        
        GetComponent<MeshRenderer>().enabled = false;
    }
    #endregion

    #region Fileloading

    /// <summary>
    /// On failure the error and the URL are logged and the "missingImage" texture from Resources is
    /// used, so both paths end in LoadingLogoComplete.
    /// </summary>
    IEnumerator LoadLogoTexture(string fileToLoad)
    {
        using UnityWebRequest www = UnityWebRequestTexture.GetTexture(fileToLoad);
        yield return www.SendWebRequest();

        if (www.result != UnityWebRequest.Result.Success)
        {
            Debug.LogError(www.error + " " + fileToLoad);
            Texture loadedTexture = Resources.Load<Texture>("missingImage");
            LoadingLogoComplete(loadedTexture);
        }
        else
        {
            Texture loadedTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
            LoadingLogoComplete(loadedTexture);
        }
    }

    /// <summary>
    /// Clamp keeps the edge pixels from wrapping around, and white shows the texture untinted.
    /// </summary>
    void LoadingLogoComplete(Texture loadedTexture)
    {
        loadedTexture.wrapMode = TextureWrapMode.Clamp;
        loadedTexture.filterMode = FilterMode.Bilinear;
        _booth.SetLogoColor(Color.white);
        _booth.SetLogoTexture(loadedTexture);
    }

    #endregion

    /// <summary>
    /// JsonUtility maps fields by name, so these must match the JSON keys exactly. BoothTypeID and
    /// BoothColorID count from 1.
    /// </summary>
    [System.Serializable]
    public struct FairBooth_Data
    {
        public string BoothID;
        public string BoothTitle;
        public int BoothTypeID;
        public int BoothColorID;
        public string BoothLogoURL;
        public string BoothInfoJson;
        public string BoothStaff1Look;
        public string BoothStaff2Look;
        public FairBoothSpawner.FairBooth_StaffComments[] StaffComments;
    }

    /// <summary>
    /// StaffID is the zero-based staff slot: 0 for BoothStaff1Look, 1 for BoothStaff2Look.
    /// </summary>
    [System.Serializable]
    public struct FairBooth_StaffComments
    {
        public int StaffID;
        public string Text;
        public string AudioURL;
    }
}
