/*
 * Drives the character designer panel. It wires Unity UI toggles and sliders to a working look
 * definition read from a Character, and pushes that definition back with SetLookDefinition after
 * every pick. Init must run first to cache the toggle arrays and add listeners. Open then shows
 * the head category and arms the pick handlers, Close disarms them, and DeInit removes the
 * listeners. Choosing a head or body category moves the camera and shows that panel. Choosing a
 * subcategory refills the shared pool of part toggles and color toggles through LoadParts and
 * LoadColors.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterDesignerControls : MonoBehaviour
{
    [SerializeField]
    private GameObject _togglePanelHeads = null;
    [SerializeField]
    private GameObject _togglePanelBodies = null;
    [SerializeField]
    private Toggle _toggleCategoryHead = null;
    [SerializeField]
    private Toggle _toggleCategoryBody = null;
    [SerializeField]
    private LookPartToggle _lookPartToggle_Prefab = null;
    [SerializeField]
    private GameObject _partsSliderArea = null;
    [SerializeField]
    private Transform _contentParts = null;
    [SerializeField]
    private Transform _contentColors = null;
    [SerializeField]
    private Transform _colorsTopRow = null;
    [SerializeField]
    private Transform _colorsBottomRow = null;
    [SerializeField]
    private ToggleGroupPublicToggles _toggleGroup_Parts = null;
    [SerializeField]
    private LookPartToggle[] _lookPartToggles = null;
    [SerializeField]
    private ColorToneToggle[] _colorToneToggles = null;
    [SerializeField]
    private ColorTheme _colorTheme = null;

    [Header("Slider Body")]
    [SerializeField]
    private Slider _sliderBodySize = null;
    [SerializeField]
    private Slider _sliderBodyWeight = null;

    [SerializeField]
    private GameObject _scaleBar = null;

    private Character _character;
    /// <summary>
    /// Working copy of the look read from the character; every pick edits it and then hands the
    /// whole definition back through SetLookDefinition.
    /// </summary>
    private CharacterLook.CharacterLookDefinition _characterLookDefinition;
    private CameraRig _cameraRig;
    private Toggle[] _togglesHeadCategories;
    private Toggle[] _togglesBodyCategories;
    private Toggle[] _togglesParts;
    private Toggle[] _togglesColors;
    /// <summary>
    /// False until Open finishes. PartPicked and ColorPicked return early while it is false, so
    /// toggles switched on by LoadParts or LoadColors during Open do not write back to the
    /// character. The slider handlers do not check it.
    /// </summary>
    private bool _isOpened;

    private ColorTheme.ColorDouble colortriple;

    /// <summary>
    /// Must run before Open. It caches every Toggle under each panel, inactive ones too because of
    /// the true argument, so that DeInit can later remove exactly these listeners.
    /// </summary>
    public void Init(Character character, CameraRig cameraRig)
    {
        _isOpened = false;
        _character = character;
        _cameraRig = cameraRig;
        _characterLookDefinition = _character.GetLookDefinition();

        //Categories
        _toggleCategoryHead.onValueChanged.AddListener(ToggleCategoryHead);
        _toggleCategoryBody.onValueChanged.AddListener(ToggleCategoryBody);

        //Sub categories know their id "attributeholderint" and display the right parts content
        _togglesHeadCategories = _togglePanelHeads.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < _togglesHeadCategories.Length; i++)
        {
            _togglesHeadCategories[i].onValueChanged.AddListener(ToggleSubCategoryHead);
        }
        _togglesBodyCategories = _togglePanelBodies.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < _togglesBodyCategories.Length; i++)
        {
            _togglesBodyCategories[i].onValueChanged.AddListener(ToggleSubCategoryBody);
        }

        // Parts
        _togglesParts = _contentParts.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < _togglesParts.Length; i++)
        {
            _togglesParts[i].onValueChanged.AddListener(PartPicked);
        }
        _togglesColors = _contentColors.GetComponentsInChildren<Toggle>(true);
        for (int i = 0; i < _togglesColors.Length; i++)
        {
            _togglesColors[i].onValueChanged.AddListener(ColorPicked);
        }
        _sliderBodySize.onValueChanged.AddListener(OnSliderBodySizeChanged);
        _sliderBodyWeight.onValueChanged.AddListener(OnSliderBodyWeightChanged);
    }

    public void Open()
    {
        // Re-reads the look so that changes made to the character since Init are shown.
        _characterLookDefinition = _character.GetLookDefinition();
        // The head toggle is set without firing its event, and ToggleCategoryHead is then called
        // directly, so the head setup runs once; ToggleCategoryBody(false) hides the body panel.
        _toggleCategoryHead.SetIsOnWithoutNotify(true);
        ToggleCategoryHead(true);
        ToggleCategoryBody(false);
        _scaleBar.SetActive(false);
        // Set last so that toggles switched on while loading the head subcategory do not trigger
        // writes.
        _isOpened = true;
    }

    public void Close()
    {
        _isOpened = false;
        _scaleBar.SetActive(false);
    }

    public void DeInit()
    {
        _isOpened = false;
        _toggleCategoryHead.onValueChanged.RemoveListener(ToggleCategoryHead);
        _toggleCategoryBody.onValueChanged.RemoveListener(ToggleCategoryBody);
        // The cached arrays are null if Init never ran, so each loop is guarded.
        if (_togglesHeadCategories != null)
        {
            for (int i = 0; i < _togglesHeadCategories.Length; i++)
            {
                _togglesHeadCategories[i].onValueChanged.RemoveListener(ToggleSubCategoryHead);
            }
        }
        if (_togglesBodyCategories != null)
        {
            for (int i = 0; i < _togglesBodyCategories.Length; i++)
            {
                _togglesBodyCategories[i].onValueChanged.RemoveListener(ToggleSubCategoryBody);
            }
        }
        if (_togglesParts != null)
        {
            for (int i = 0; i < _togglesParts.Length; i++)
            {
                _togglesParts[i].onValueChanged.RemoveListener(PartPicked);
            }
        }
        if (_togglesColors != null)
        {
            for (int i = 0; i < _togglesColors.Length; i++)
            {
                _togglesColors[i].onValueChanged.RemoveListener(ColorPicked);
            }
        }
        _sliderBodySize.onValueChanged.RemoveListener(OnSliderBodySizeChanged);
        _sliderBodyWeight.onValueChanged.RemoveListener(OnSliderBodyWeightChanged);
    }

    /// <summary>
    /// Called on every value change of any part toggle, including the change to off of the toggle
    /// being deselected. Only a change to true, together with a toggle that is on, causes a write.
    /// The toggle's Part chooses which style field receives its PartID; Skin and Wheelchair change
    /// no field, yet the definition is still sent to the character.
    /// </summary>
    private void PartPicked(bool arg0)
    {
        if (!_isOpened)
            return;

        for (int i = 0; i < _togglesParts.Length; i++)
        {
            if (arg0 && _togglesParts[i].isOn)
            {
                // on selected part picked:
                switch (_togglesParts[i].GetComponent<LookPartToggle>().Part)
                {
                    case CharacterLook.Part.Beard:
                        _characterLookDefinition.BeardStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Eyebrows:
                        _characterLookDefinition.EyebrowsStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Facial:
                        _characterLookDefinition.FacialStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Glasses:
                        _characterLookDefinition.GlassesStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Hair:
                        _characterLookDefinition.HairStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Nose:
                        _characterLookDefinition.NoseStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Pants:
                        _characterLookDefinition.PantsStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Shirt:
                        _characterLookDefinition.ShirtStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Shoes:
                        _characterLookDefinition.ShoeStyle = _togglesParts[i].GetComponent<LookPartToggle>().PartID;
                        break;
                    case CharacterLook.Part.Skin:
                        break;
                    case CharacterLook.Part.Wheelchair:
                        break;
                    default:
                        break;
                }

                _character.SetLookDefinition(_characterLookDefinition);
            }
        }
    }

    /// <summary>
    /// Uses the same scan as PartPicked, but the ColorID assigned by LoadColors becomes the tone of
    /// the matching part. Eyebrows, Facial, Nose and Beard have no case and fall through to
    /// default.
    /// </summary>
    private void ColorPicked(bool arg0)
    {
        if (!_isOpened)
            return;

        for (int i = 0; i < _togglesColors.Length; i++)
        {
            if (arg0 && _togglesColors[i].isOn) // on selected part picked
            {
                switch (_togglesColors[i].GetComponent<ColorToneToggle>().Part)
                {
                    case CharacterLook.Part.Glasses:
                        _characterLookDefinition.GlassesTone = _togglesColors[i].GetComponent<ColorToneToggle>().ColorID;
                        break;
                    case CharacterLook.Part.Hair:
                        _characterLookDefinition.HairTone = _togglesColors[i].GetComponent<ColorToneToggle>().ColorID;
                        break;
                    case CharacterLook.Part.Skin:
                        _characterLookDefinition.SkinTone = _togglesColors[i].GetComponent<ColorToneToggle>().ColorID;
                        break;
                    case CharacterLook.Part.Pants:
                        _characterLookDefinition.PantsTone = _togglesColors[i].GetComponent<ColorToneToggle>().ColorID;
                        break;
                    case CharacterLook.Part.Shirt:
                        _characterLookDefinition.ShirtTone = _togglesColors[i].GetComponent<ColorToneToggle>().ColorID;
                        break;
                    case CharacterLook.Part.Shoes:
                        _characterLookDefinition.ShoesTone = _togglesColors[i].GetComponent<ColorToneToggle>().ColorID;
                        break;
                    case CharacterLook.Part.Wheelchair:
                        break;
                    default:
                        break;
                }

                _character.SetLookDefinition(_characterLookDefinition);
            }
        }
    }

    private void OnSliderBodySizeChanged(float arg0)
    {
        // The slider's float is truncated to an int, e.g. 49.7 becomes 49. Unlike the pick
        // handlers, this runs even when the panel is not opened, including when
        // SwitchToPartsCategory sets the slider value.
        _characterLookDefinition.BodySize = (int)arg0;
        _character.SetLookDefinition(_characterLookDefinition);
    }

    private void OnSliderBodyWeightChanged(float arg0)
    {
        _characterLookDefinition.BodyWeight = (int)arg0;
        _character.SetLookDefinition(_characterLookDefinition);
    }

    /// <summary>
    /// Maps a subcategory id from 0 to 9, read from the toggle's AttributeHolderInt, to the parts
    /// and colors to show; any other id only resets the view. The parts list is moved back to the
    /// origin and the slider area and scale bar are hidden first. Only the Skin case turns them
    /// back on.
    /// </summary>
    private void SwitchToPartsCategory(int catId)
    {
        _contentParts.localPosition = Vector3.zero;
        _partsSliderArea.SetActive(false);
        _scaleBar.SetActive(false);

        switch (catId)
        {
            case 0: // Hair
                // Hair, Eyebrows, Facial, Beard, Glasses and Shoes show one more toggle than the
                // style count, and the toggle index equals the stored style, e.g. HairStyle 0
                // selects the first toggle.
                LoadParts(_characterLookDefinition.HairStyle, CharacterLook.Part.Hair, CharacterLook.AMOUNT_OF_HAIRSTYLES + 1);
                LoadColors(_characterLookDefinition.HairTone, CharacterLook.Part.Hair, _colorTheme.HairTones);
                break;
            case 1: // Eyebrows
                LoadParts(_characterLookDefinition.EyebrowsStyle, CharacterLook.Part.Eyebrows, CharacterLook.AMOUNT_OF_EYEBROWSSTYLES + 1);
                HideColors();
                break;
            case 2: // Facial
                LoadParts(_characterLookDefinition.FacialStyle, CharacterLook.Part.Facial, CharacterLook.AMOUNT_OF_FACIALSTYLES + 1);
                HideColors();
                break;
            case 3: // Nose
                // Nose, Shirt and Pants show exactly the style count and select index style minus
                // one, e.g. NoseStyle 3 selects the third toggle, at index 2.
                LoadParts(_characterLookDefinition.NoseStyle - 1, CharacterLook.Part.Nose, CharacterLook.AMOUNT_OF_NOSESTYLES);
                HideColors();
                break;
            case 4: // Beard
                LoadParts(_characterLookDefinition.BeardStyle, CharacterLook.Part.Beard, CharacterLook.AMOUNT_OF_BEARDSTYLES + 1);
                HideColors();
                break;
            case 5: // Glasses
                LoadParts(_characterLookDefinition.GlassesStyle, CharacterLook.Part.Glasses, CharacterLook.AMOUNT_OF_GLASSESSTYLES + 1);
                LoadColors(_characterLookDefinition.GlassesTone, CharacterLook.Part.Glasses, _colorTheme.GlassesColors);
                break;
            case 6: // Shirt
                LoadParts(_characterLookDefinition.ShirtStyle - 1, CharacterLook.Part.Shirt, CharacterLook.AMOUNT_OF_SHIRTSTYLES);
                LoadColors(_characterLookDefinition.ShirtTone, CharacterLook.Part.Shirt, _colorTheme.ClothingColors);
                break;
            case 7: // Pants
                LoadParts(_characterLookDefinition.PantsStyle - 1, CharacterLook.Part.Pants, CharacterLook.AMOUNT_OF_PANTSSTYLES);
                LoadColors(_characterLookDefinition.PantsTone, CharacterLook.Part.Pants, _colorTheme.ClothingColors);
                break;
            case 8: // Shoes
                LoadParts(_characterLookDefinition.ShoeStyle, CharacterLook.Part.Shoes, CharacterLook.AMOUNT_OF_SHOESSTYLES + 1);
                LoadColors(_characterLookDefinition.ShoesTone, CharacterLook.Part.Shoes, _colorTheme.ClothingColors);
                break;
            case 9: // Skin
                HideParts();
                _partsSliderArea.SetActive(true);
                _scaleBar.SetActive(true);
                // Setting a slider's value fires its onValueChanged when the value changes. This
                // runs the body slider handler, which sends the definition back to the character.
                _sliderBodySize.value = _characterLookDefinition.BodySize;
                _sliderBodyWeight.value = _characterLookDefinition.BodyWeight;
                LoadColors(_characterLookDefinition.SkinTone, CharacterLook.Part.Skin, _colorTheme.SkinTones);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reuses the fixed pool of part toggles. The first numberOfParts toggles are shown and given
    /// the part type and their index, and only the one whose index equals currentPart is switched
    /// on; the rest are hidden and switched off. If currentPart is negative or not below
    /// numberOfParts, no toggle is on. Parts beyond the pool size are never shown.
    /// </summary>
    public void LoadParts(int currentPart, CharacterLook.Part partType, int numberOfParts)
    {
        // show only required parts, hide rest
        for (int i = 0; i < _lookPartToggles.Length; i++)
        {
            if (i < numberOfParts)
            {
                _lookPartToggles[i].gameObject.SetActive(true);
                _lookPartToggles[i].SetPartType(partType, i);
                _lookPartToggles[i].SetOn(i == currentPart);
            }
            else
            {
                _lookPartToggles[i].gameObject.SetActive(false);
                _lookPartToggles[i].SetOn(false);
            }
        }
    }

    public void HideParts()
    {
        // hide all parts
        for (int i = 0; i < _lookPartToggles.Length; i++)
        {
            _lookPartToggles[i].gameObject.SetActive(false);
            _lookPartToggles[i].SetOn(false);
        }
    }

    /// <summary>
    /// Uses the same pooling as LoadParts for the color toggles, with each toggle's index stored as
    /// its ColorID; this overload gives each toggle a single-color icon.
    /// </summary>
    public void LoadColors(int currentColor, CharacterLook.Part partType, Color[] colors)
    {
        //show only required parts, hide rest
        for (int i = 0; i < _colorToneToggles.Length; i++)
        {
            if (i < colors.Length)
            {
                _colorToneToggles[i].gameObject.SetActive(true);
                _colorToneToggles[i].SetColor(partType, colors[i]);
                // ColorID and Part are assigned before SetOn, because turning a Toggle on raises
                // its value change and a listener reading them then sees the new values.
                _colorToneToggles[i].ColorID = i;
                _colorToneToggles[i].SetOn(i == currentColor);
            }
            else
            {
                _colorToneToggles[i].gameObject.SetActive(false);
                _colorToneToggles[i].SetOn(false);
            }
        }
        DistributeColorsOnRows();
    }

    /// <summary>
    /// Two-color variant: each shown toggle displays Color1 and Color2 of its ColorDouble.
    /// </summary>
    public void LoadColors(int currentColor, CharacterLook.Part partType, ColorTheme.ColorDouble[] colors)
    {
        //show only required parts, hide rest
        for (int i = 0; i < _colorToneToggles.Length; i++)
        {
            if (i < colors.Length)
            {
                _colorToneToggles[i].gameObject.SetActive(true);
                _colorToneToggles[i].SetColor(partType, colors[i]);
                _colorToneToggles[i].ColorID = i;
                _colorToneToggles[i].SetOn(i == currentColor);
            }
            else
            {
                _colorToneToggles[i].gameObject.SetActive(false);
                _colorToneToggles[i].SetOn(false);
            }
        }
        DistributeColorsOnRows();
    }

    /// <summary>
    /// Alternates toggles between the two rows by pool index, so 0, 2 and 4 go to the top row and
    /// 1, 3 and 5 to the bottom. Inactive toggles are moved too. Because the visible toggles are
    /// always the first ones, they also alternate, e.g. five colors put three on top and two below.
    /// </summary>
    private void DistributeColorsOnRows()
    {
        bool distributeToTopRow = true;
        for (int i = 0; i < _colorToneToggles.Length; i++)
        {
            if (distributeToTopRow == true)
            {
                _colorToneToggles[i].transform.SetParent(_colorsTopRow);
                distributeToTopRow = false;
            }
            else
            {
                _colorToneToggles[i].transform.SetParent(_colorsBottomRow);
                distributeToTopRow = true;
            }
        }
    }

    /// <summary>
    /// Used for parts without tones; every color toggle is hidden and switched off.
    /// </summary>
    public void HideColors()
    {
        for (int i = 0; i < _colorToneToggles.Length; i++)
        {
            _colorToneToggles[i].gameObject.SetActive(false);
            _colorToneToggles[i].SetOn(false);
        }
    }

    /// <summary>
    /// Runs on each change of a body subcategory toggle. Only a change to on reloads the content,
    /// using the id of whichever body subcategory toggle is on.
    /// </summary>
    private void ToggleSubCategoryBody(bool arg0)
    {
        for (int i = 0; i < _togglesBodyCategories.Length; i++)
        {
            if (arg0 && _togglesBodyCategories[i].isOn)
            {
                SwitchToPartsCategory(_togglesBodyCategories[i].GetComponent<AttributeHolderInt>().Value);
            }
        }
    }

    private void ToggleSubCategoryHead(bool arg0)
    {
        for (int i = 0; i < _togglesHeadCategories.Length; i++)
        {
            if (arg0 && _togglesHeadCategories[i].isOn)
            {
                SwitchToPartsCategory(_togglesHeadCategories[i].GetComponent<AttributeHolderInt>().Value);
            }
        }
    }

    /// <summary>
    /// Shows or hides the head subcategory panel. When shown, it moves the camera toward the head
    /// and reloads the subcategory already on, without waiting for a toggle event.
    /// </summary>
    private void ToggleCategoryHead(bool headsOn)
    {
        _togglePanelHeads.SetActive(headsOn);

        if (headsOn)
        {
            // Camera height grows with body size: BodySize 50 gives 1.4 + 0.5 * 0.4 = 1.6, and
            // BodySize 0 gives 1.4. Screens with an aspect ratio below 1.4 use distance 12, wider
            // ones 15.
            float cameraY = 1.4f + (_characterLookDefinition.BodySize / 100f) * 0.4f;
            float cameraZ = _cameraRig.GetCurrentAspectRatio() < 1.4f ? 12 : 15;
            _cameraRig.DollyTo(new Vector3(0.4f, cameraY, cameraZ), 1);

            for (int i = 0; i < _togglesHeadCategories.Length; i++)
            {
                if (_togglesHeadCategories[i].isOn)
                    SwitchToPartsCategory(_togglesHeadCategories[i].GetComponent<AttributeHolderInt>().Value);
            }
        }
    }

    /// <summary>
    /// Body counterpart of the head handler: the camera moves to x 0.8 when the aspect ratio is
    /// below 1.4 and to 1.15 otherwise, at height 1 and depth 0. It then reloads the body
    /// subcategory that is on.
    /// </summary>
    private void ToggleCategoryBody(bool bodiesOn)
    {
        _togglePanelBodies.SetActive(bodiesOn);

        if (bodiesOn)
        {
            var cameraX = _cameraRig.GetCurrentAspectRatio() < 1.4f ? 0.8f : 1.15f;
            _cameraRig.DollyTo(new Vector3(cameraX, 1f, 0), 1);

            for (int i = 0; i < _togglesBodyCategories.Length; i++)
            {
                if (_togglesBodyCategories[i].isOn)
                    SwitchToPartsCategory(_togglesBodyCategories[i].GetComponent<AttributeHolderInt>().Value);
            }
        }
    }
}
