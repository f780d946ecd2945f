/*
 * Configures one booth from a JSON booth description. Start reads an optional override asset, and
 * UseOverrideConfig deserializes it into the spawner's FairBooth_Data and passes its parts to the
 * public setters for info holders, banner, staff and colour. A logo URL is downloaded as a texture
 * by a coroutine, and an empty URL hides the logo. SetInfoHolderData has to run before
 * SetStaffData, because it stores the analytics ID that the staff comments receive.
 * FairBoothSpawner calls the same setters.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class FairBooth : MonoBehaviour
{
    #region Variables

    [Header("Booth Elements")]

    [SerializeField]
    GameObject _boothModel;

    [SerializeField]
    TextMeshProUGUI _titleBanner;

    [SerializeField]
    RawImage _logo;

    [SerializeField]
    Character[] _boothStaff;

    [SerializeField]
    DynamicInformation_Holder[] _infoHolder;

    [SerializeField]
    ColorTheme _colorTheme;

    [Header("Override Configuration")]
    [SerializeField]
    TextAsset _boothConfigFile;

    /// <summary>
    /// The running logo download, kept so that a new config can stop it before starting another.
    /// </summary>
    IEnumerator _loadingCoroutine = null;

    /// <summary>
    /// The info JSON file name without its extension; it stays null until SetInfoHolderData runs.
    /// </summary>
    string _analyticsID;

    /// <summary>
    /// Working fields for SetMaterialProperty, replaced on every call.
    /// </summary>
    MaterialPropertyBlock _propBlock;

    Renderer _renderer;

    #endregion

    #region Initialization
    
    void Start()
    {
        if (_boothConfigFile != null)
        {
            UseOverrideConfig(_boothConfigFile.text);
        }
    }

    void UseOverrideConfig(string jsonContent)
    {
        // Stopping the previous download keeps a late texture from an older config from replacing
        // the new logo.
        if (_loadingCoroutine != null) StopCoroutine(_loadingCoroutine);

        FairBoothSpawner.FairBooth_Data _boothConfigObject;
        try
        {
            // Malformed JSON throws here; that case is logged and the booth stays unchanged.
            _boothConfigObject = JsonUtility.FromJson<FairBoothSpawner.FairBooth_Data>(jsonContent);

        }
        catch
        {
            Debug.LogError("FairBoothSpawner: could not load jsonContent", this.gameObject);
            return;
        }

        // Index 0 and 1 of this array are staff characters 0 and 1, and they match StaffID 0 and 1
        // in the comments.
        var staffLooks = new string[] { _boothConfigObject.BoothStaff1Look, _boothConfigObject.BoothStaff2Look };
                
        // Runs first so that _analyticsID is set before SetStaffData hands it on.
        SetInfoHolderData(_boothConfigObject.BoothInfoJson);
        SetBannerText(_boothConfigObject.BoothTitle);
        SetStaffData(staffLooks, _boothConfigObject.StaffComments);
        // The config counts colours from 1 and the theme table from 0, so an ID of 3 selects
        // BoothColors[2].
        SetBoothColorID(_boothConfigObject.BoothColorID - 1);

        // Any non-empty URL starts a download; the logo keeps its current look until the texture
        // arrives.
        if (_boothConfigObject.BoothLogoURL != "")
        {
            _loadingCoroutine = LoadLogoTexture(_boothConfigObject.BoothLogoURL);
            StartCoroutine(_loadingCoroutine);
        }
        else
        {
            // A fully transparent colour hides the RawImage without disabling it.
            SetLogoColor(Color.clear);
        }
    }

    public void SetBannerText(string bannertext)
    {
        if (_titleBanner != null)
        {
            _titleBanner.text = bannertext;
        }
    }

    public void SetLogoColor(Color color)
    {
        if (_logo != null)
        {
            _logo.color = color;
        }
    }

    public void SetLogoTexture(Texture texture)
    {
        if (_logo != null)
        {
            _logo.texture = texture;
        }
    }

    /// <summary>
    /// Every info holder gets the same file name. The analytics ID is that name with no directory
    /// or extension, so "information_cats.json" gives "information_cats".
    /// </summary>
    public void SetInfoHolderData(string boothInfoJson)
    {
        for (int i = 0; i < _infoHolder.Length; i++)
        {
            _infoHolder[i].SetInfoPageJsonFilename(boothInfoJson);
        }

        _analyticsID = Path.GetFileNameWithoutExtension(boothInfoJson);
    }


    /// <summary>
    /// Both staff characters are hidden first. Each non-empty look then reactivates its character,
    /// applies the look and a 1.2 vertical scale, and collects the comments whose StaffID equals
    /// that slot index.
    /// </summary>
    public void SetStaffData(string[] staffLooks, FairBoothSpawner.FairBooth_StaffComments[] staffComments)
    {
        // Needs at least two staff characters; a slot whose look is empty stays hidden.
        _boothStaff[0].gameObject.SetActive(false);
        _boothStaff[1].gameObject.SetActive(false);

        for (int i = 0; i < staffLooks.Length; i++)
        {
            if (staffLooks[i] != "")
            {
                _boothStaff[i].gameObject.SetActive(true);
                _boothStaff[i].SetLookDefinition(staffLooks[i]);
                _boothStaff[i].SetScaleY(1.2f);
                var staffComs = new List<CharacterComment.Comment>();
                // With comments whose StaffIDs are 0, 1 and 0, character 0 gets the first and
                // third and character 1 gets the second. An ID that matches no slot is ignored.
                for (int j = 0; j < staffComments.Length; ++j)
                {
                    if (staffComments[j].StaffID == i)
                    {
                        var char_com = new CharacterComment.Comment
                        {
                            Text = staffComments[j].Text,
                            AudioURL = staffComments[j].AudioURL
                        };
                        staffComs.Add(char_com);
                    }
                }
                // InitCommments is skipped for a staff member with no matching comment.
                if (staffComs.Count > 0)
                {
                    _boothStaff[i].InitCommments(staffComs.ToArray(), _analyticsID);
                }
            }
        }
    }

    /// <summary>
    /// Expects a zero-based index. It colours every active renderer under the booth model and under
    /// each info holder, and the roots themselves count too, because GetComponentsInChildren
    /// includes the object's own transform.
    /// </summary>
    public void SetBoothColorID(int boothColorID)
    {
        var boothModelTransforms = _boothModel.GetComponentsInChildren<Transform>();
        for (int i = 0; i < boothModelTransforms.Length; i++)
        {
            //Only look for models containing a renderer
            if (boothModelTransforms[i].GetComponent<Renderer>())
            {
                SetMaterialProperty(boothModelTransforms[i].gameObject, "_Color", _colorTheme.BoothColors[boothColorID]);
            }
        }

        foreach (var holder in _infoHolder)
        {
            var holderModelTransforms = holder.gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0; i < holderModelTransforms.Length; i++)
            {
                //Only look for models containing a renderer
                if (holderModelTransforms[i].GetComponent<Renderer>())
                {
                    SetMaterialProperty(holderModelTransforms[i].gameObject, "_Color", _colorTheme.BoothColors[boothColorID]);
                }
            }
        }
    }

    /// <summary>
    /// Reads the renderer's current property block and sets the colour in it. The block is applied
    /// per material slot, and only to slots whose shader is the customizable-colour shader named
    /// below, so other materials on the same renderer keep their colour.
    /// </summary>
    void SetMaterialProperty(GameObject gameObject, string property, Color value)
    {
        _propBlock = new MaterialPropertyBlock();
        _renderer = gameObject.GetComponent<Renderer>();
        _renderer.GetPropertyBlock(_propBlock);
        _propBlock.SetColor(property, value);

        var materialIndex = new List<int>();
        var materials = new List<Material>();
        _renderer.GetMaterials(materials);
        for (int i = 0; i < materials.Count; ++i)
        {
            if (materials[i].shader.name == "KISS/CustomizableColor")
                materialIndex.Add(i);
        }
        if (materialIndex.Count > 0)
        {
            for (int i = 0; i < materialIndex.Count; i++)
            {
                _renderer.SetPropertyBlock(_propBlock, materialIndex[i]);
            }
        }
    }

    #endregion

    #region Fileloading

    /// <summary>
    /// On failure only the error is logged and the logo stays as it was. On success the texture is
    /// clamped and bilinear, and the colour is set to white so that the texture shows untinted.
    /// </summary>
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
            loadedTexture.wrapMode = TextureWrapMode.Clamp;
            loadedTexture.filterMode = FilterMode.Bilinear;
            SetLogoColor(Color.white);
            SetLogoTexture(loadedTexture);
        }
    }

    #endregion
}
