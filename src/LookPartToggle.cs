/*
 * Turns one UI Toggle into a preview of a single look option and outlines that preview while the
 * toggle is on. SetPartType records the part and variant, hides every preview image, then shows
 * and crops (through uvRect) only the images for that part. ValueChanged reads the stored Part and
 * PartID to decide which outline images to show, so SetPartType must run before SetOn or any
 * click. Variant numbering differs by part: most parts treat ID 0 as "none" and map ID n to array
 * entry n-1, while Nose, Pants and Shirt take a zero-based index.
 */
using UnityEngine;
using UnityEngine.UI;

public class LookPartToggle : MonoBehaviour
{
    /// <summary>
    /// For Nose, Pants and Shirt this holds the index passed to SetPartType plus one, so the PartID
    /// - 1 lookups in ValueChanged land on the same array entry; for other parts it is the ID as
    /// given, with 0 meaning none.
    /// </summary>
    public int PartID { get; private set; }

    public CharacterLook.Part Part { get; private set; }

    /// <summary>
    /// SetPartType moves this rect vertically per body part by writing the same y into offsetMin
    /// and offsetMax, which shifts it while keeping its anchor-defined height; horizontal offsets
    /// are left as they are.
    /// </summary>
    [SerializeField] private RectTransform _torsoRoot;

    [Header("Body")]
    [SerializeField] private GameObject _body;
    [SerializeField] private RawImage _torsoImage;
    [SerializeField] private RawImage _shirtImage;
    [SerializeField] private RawImage _shirtLImage;
    [SerializeField] private RawImage _shirtRImage;
    [SerializeField] private RawImage _armLImage;
    [SerializeField] private RawImage _armRImage;
    [SerializeField] private RawImage _shoesLImage;
    [SerializeField] private RawImage _shoesRImage;
    [SerializeField] private RawImage _hipsImage;
    [SerializeField] private RawImage _pantsLImage;
    [SerializeField] private RawImage _pantsRImage;
    [SerializeField] private RawImage _legLImage;
    [SerializeField] private RawImage _legRImage;
    [SerializeField] private RawImage _outlineTorso;
    [SerializeField] private RawImage _outlineArmL;
    [SerializeField] private RawImage _outlineArmR;
    [SerializeField] private RawImage _outlineShirt;
    [SerializeField] private RawImage _outlineShirtL;
    [SerializeField] private RawImage _outlineShirtR;
    [SerializeField] private RawImage _outlineLegL;
    [SerializeField] private RawImage _outlineLegR;
    [SerializeField] private RawImage _outlineHips;
    [SerializeField] private RawImage _outlinePantsL;
    [SerializeField] private RawImage _outlinePantsR;
    [SerializeField] private RawImage _outlineShoeL;
    [SerializeField] private RawImage _outlineShoeR;

    [Header("Head")]
    [SerializeField] private GameObject _head;
    [SerializeField] private RawImage _hairImage;
    [SerializeField] private RawImage _noseImage;
    [SerializeField] private RawImage _beardImage;
    [SerializeField] private RawImage _eyebrowsImage;
    [SerializeField] private RawImage _featuresImage;
    [SerializeField] private RawImage _glassesImage;
    [SerializeField] private RawImage _outlineHair;
    [SerializeField] private RawImage _outlineHead;
    [SerializeField] private RawImage _outlineBeard;

    [Header("UV Offsets Head")]
    [SerializeField] private Rect[] _uvValuesHairs;
    [SerializeField] private Rect[] _uvValuesNoses;
    [SerializeField] private Rect[] _uvValuesGlasses;
    [SerializeField] private Rect[] _uvValuesFeatures;
    [SerializeField] private Rect[] _uvValuesBeards;
    [SerializeField] private Rect[] _uvValuesEyebrows;

    [Header("UV Offsets Body")]
    [SerializeField] private Rect[] _uvValuesHips;
    [SerializeField] private Rect[] _uvValuesPantsL;
    [SerializeField] private Rect[] _uvValuesPantsR;
    [SerializeField] private Rect[] _uvValuesShirt;
    [SerializeField] private Rect[] _uvValuesShirtL;
    [SerializeField] private Rect[] _uvValuesShirtR;
    [SerializeField] private Rect[] _uvValuesShoesL;
    [SerializeField] private Rect[] _uvValuesShoesR;

    /// <summary>
    /// Expects a Toggle on the same GameObject. Only these six outlines are hidden here; the rest
    /// keep their authored state until ValueChanged first runs.
    /// </summary>
    private void Awake()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(ValueChanged);

        _outlineBeard.gameObject.SetActive(false);
        _outlineHair.gameObject.SetActive(false);
        _outlineHead.gameObject.SetActive(false);
        _outlineTorso.gameObject.SetActive(false);
        _outlineArmL.gameObject.SetActive(false);
        _outlineArmR.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the Toggle without firing onValueChanged, so no listener runs, then updates the
    /// outlines directly.
    /// </summary>
    public void SetOn(bool toggleOn)
    {
        GetComponent<Toggle>().SetIsOnWithoutNotify(toggleOn);
        ValueChanged(toggleOn);
    }

    /// <summary>
    /// Each flag below selects a group of outline images; a group is shown only when the toggle is
    /// on and its flag is set, so turning the toggle off hides every outline whatever the part.
    /// </summary>
    private void ValueChanged(bool toggleOn)
    {
        bool head   = false;
        bool hair   = false;
        bool beard  = false;
        bool torso  = false;
        bool shirts = false;
        bool hips   = false;
        bool hipsL  = false;
        bool arms   = false;
        bool shoes  = false;

        // Beard, Hair, Pants, Shirt and Shoes also recrop their outlines to the current variant,
        // using the same index rule as SetPartType.
        switch (Part)
        {
            case CharacterLook.Part.Beard:
                // With PartID 0 the crop still comes from entry 0, but beard stays false, so only
                // the head outline shows.
                _outlineBeard.uvRect = _uvValuesBeards[PartID == 0 ? 0 : PartID - 1];
                beard = PartID > 0;
                head = true;
                break;

            case CharacterLook.Part.Hair:
                _outlineHair.uvRect = _uvValuesHairs[PartID == 0 ? 0 : PartID - 1];
                hair = PartID > 0;
                head = true;
                break;

            // These parts outline the whole head only, with no variant-specific outline.
            case CharacterLook.Part.Facial:
            case CharacterLook.Part.Eyebrows:
            case CharacterLook.Part.Nose:
            case CharacterLook.Part.Glasses:
                head = true;
                break;

            // Example: Pants set with index 2 stores PartID 3, so 3 - 1 = 2 picks the same crop as
            // the preview; hipsL adds hips and pants outlines, hips adds both legs.
            case CharacterLook.Part.Pants:
                _outlinePantsL.uvRect = _uvValuesPantsL[PartID == 0 ? 0 : PartID - 1];
                _outlinePantsR.uvRect = _uvValuesPantsR[PartID == 0 ? 0 : PartID - 1];
                _outlineHips.uvRect = _uvValuesHips[PartID == 0 ? 0 : PartID - 1];
                hipsL = true;
                hips = true;
                break;

            case CharacterLook.Part.Shirt:
                _outlineShirtL.uvRect = _uvValuesShirtL[PartID == 0 ? 0 : PartID - 1];
                _outlineShirtR.uvRect = _uvValuesShirtR[PartID == 0 ? 0 : PartID - 1];
                _outlineShirt.uvRect = _uvValuesShirt[PartID == 0 ? 0 : PartID - 1];
                shirts = true;
                torso = true;
                arms = true;
                break;

            // Legs are outlined even for PartID 0, matching the preview, which always shows the
            // legs for shoes.
            case CharacterLook.Part.Shoes:
                _outlineShoeL.uvRect = _uvValuesShoesL[PartID == 0 ? 0 : PartID - 1];
                _outlineShoeR.uvRect = _uvValuesShoesR[PartID == 0 ? 0 : PartID - 1];
                shoes = PartID > 0;
                hips = true;
                break;

            // Skin has no variant crop; it outlines torso and both arms.
            case CharacterLook.Part.Skin:
                torso = true;
                arms = true;
                break;

            // Wheelchair and any other part leave every flag false, so all outlines end hidden.
            default:
                break;
        }

        // Every outline is written on each call, so outlines left from a previous part are
        // switched off.
        _outlineHead.gameObject.SetActive(toggleOn && head);
        _outlineHair.gameObject.SetActive(toggleOn && hair);
        _outlineBeard.gameObject.SetActive(toggleOn && beard);

        _outlineTorso.gameObject.SetActive(toggleOn && torso);
        _outlineArmL.gameObject.SetActive(toggleOn && arms);
        _outlineArmR.gameObject.SetActive(toggleOn && arms);

        _outlineShirt.gameObject.SetActive(toggleOn && shirts);
        _outlineShirtL.gameObject.SetActive(toggleOn && shirts);
        _outlineShirtR.gameObject.SetActive(toggleOn && shirts);

        // Legs follow hips, while hips and pants outlines follow hipsL, which only Pants sets.
        _outlineLegL.gameObject.SetActive(toggleOn && hips);
        _outlineLegR.gameObject.SetActive(toggleOn && hips);
        _outlineHips.gameObject.SetActive(toggleOn && hipsL);
        _outlinePantsL.gameObject.SetActive(toggleOn && hipsL);
        _outlinePantsR.gameObject.SetActive(toggleOn && hipsL);
        _outlineShoeL.gameObject.SetActive(toggleOn && shoes);
        _outlineShoeR.gameObject.SetActive(toggleOn && shoes);

        // Each outline RawImage component is switched off and then back on in the same call;
        // visibility is decided only by the SetActive calls above, since every component ends
        // enabled.
        _outlineHead.enabled = false;
        _outlineHair.enabled = false;
        _outlineBeard.enabled = false;

        _outlineTorso.enabled = false;
        _outlineArmL.enabled = false;
        _outlineArmR.enabled = false;

        _outlineShirt.enabled = false;
        _outlineShirtL.enabled = false;
        _outlineShirtR.enabled = false;

        _outlineLegL.enabled = false;
        _outlineLegR.enabled = false;
        _outlineHips.enabled = false;
        _outlinePantsL.enabled = false;
        _outlinePantsR.enabled = false;
        _outlineShoeL.enabled = false;
        _outlineShoeR.enabled = false;

        _outlineHead.enabled = true;
        _outlineHair.enabled = true;
        _outlineBeard.enabled = true;

        _outlineTorso.enabled = true;
        _outlineArmL.enabled = true;
        _outlineArmR.enabled = true;

        _outlineShirt.enabled = true;
        _outlineShirtL.enabled = true;
        _outlineShirtR.enabled = true;

        _outlineLegL.enabled = true;
        _outlineLegR.enabled = true;
        _outlineHips.enabled = true;
        _outlinePantsL.enabled = true;
        _outlinePantsR.enabled = true;
        _outlineShoeL.enabled = true;
        _outlineShoeR.enabled = true;
    }

    /// <summary>
    /// Stores the part and variant, then rebuilds the preview from a blank state; it does not touch
    /// the outlines, which change only through ValueChanged or SetOn.
    /// </summary>
    public void SetPartType(CharacterLook.Part part, int partID)
    {
        PartID = partID;
        Part = part;

        // Everything is hidden first so a toggle reused for another part keeps no images from the
        // previous one.
        _head.SetActive(false);
        _body.SetActive(false);

        _hairImage.gameObject.SetActive(false);
        _noseImage.gameObject.SetActive(false);
        _beardImage.gameObject.SetActive(false);
        _eyebrowsImage.gameObject.SetActive(false);
        _featuresImage.gameObject.SetActive(false);
        _glassesImage.gameObject.SetActive(false);

        _torsoImage.gameObject.SetActive(false);
        _shirtImage.gameObject.SetActive(false);
        _shirtLImage.gameObject.SetActive(false);
        _shirtRImage.gameObject.SetActive(false);
        _armLImage.gameObject.SetActive(false);
        _armRImage.gameObject.SetActive(false);
        _shoesLImage.gameObject.SetActive(false);
        _shoesRImage.gameObject.SetActive(false);
        _hipsImage.gameObject.SetActive(false);
        _pantsLImage.gameObject.SetActive(false);
        _pantsRImage.gameObject.SetActive(false);
        _legLImage.gameObject.SetActive(false);
        _legRImage.gameObject.SetActive(false);

        // For head parts only _head is activated and _torsoRoot is left where it was; body parts
        // activate _body and place _torsoRoot.
        switch (part)
        {
            // ID 0 hides the image but still assigns entry 0, keeping the index in range.
            case CharacterLook.Part.Beard:
                _beardImage.gameObject.SetActive(partID > 0);
                _beardImage.uvRect = _uvValuesBeards[partID == 0 ? 0 : partID - 1];

                _head.SetActive(true);
                break;
            case CharacterLook.Part.Eyebrows:
                _eyebrowsImage.gameObject.SetActive(partID > 0);
                _eyebrowsImage.uvRect = _uvValuesEyebrows[partID == 0 ? 0 : partID - 1];

                _head.SetActive(true);
                break;
            case CharacterLook.Part.Facial:
                _featuresImage.gameObject.SetActive(partID > 0);
                _featuresImage.uvRect = _uvValuesFeatures[partID == 0 ? 0 : partID - 1];

                _head.SetActive(true);
                break;
            case CharacterLook.Part.Glasses:
                _glassesImage.gameObject.SetActive(partID > 0);
                _glassesImage.uvRect = _uvValuesGlasses[partID == 0 ? 0 : partID - 1];

                _head.SetActive(true);
                break;
            case CharacterLook.Part.Hair:
                _hairImage.gameObject.SetActive(partID > 0);
                _hairImage.uvRect = _uvValuesHairs[partID == 0 ? 0 : partID - 1];
                _head.SetActive(true);
                break;
            case CharacterLook.Part.Nose:
                // Nose has no "none" option: the image is always shown and partID indexes the
                // array directly, so PartID is stored one higher for ValueChanged.
                PartID = partID + 1;
                _noseImage.gameObject.SetActive(true);
                _noseImage.uvRect = _uvValuesNoses[partID];

                _head.SetActive(true);
                break;
            case CharacterLook.Part.Pants:
                // Pants shows hips, both pant pieces and both legs, cropping the three pant images
                // by the zero-based index.
                PartID = partID + 1;
                _pantsLImage.gameObject.SetActive(true);
                _pantsRImage.gameObject.SetActive(true);
                _hipsImage.gameObject.SetActive(true);
                _legLImage.gameObject.SetActive(true);
                _legRImage.gameObject.SetActive(true);
                _pantsLImage.uvRect = _uvValuesPantsL[partID];
                _pantsRImage.uvRect = _uvValuesPantsR[partID];
                _hipsImage.uvRect = _uvValuesHips[partID];
                // Shifts the body by 150 in y relative to its anchors at normal scale.
                _torsoRoot.offsetMin = new Vector2(_torsoRoot.offsetMin.x, 150.0f);
                _torsoRoot.offsetMax = new Vector2(_torsoRoot.offsetMax.x, 150.0f);
                _torsoRoot.localScale = Vector3.one;
                _body.SetActive(true);
                break;
            case CharacterLook.Part.Shirt:
                PartID = partID + 1;
                _shirtLImage.gameObject.SetActive(true);
                _shirtRImage.gameObject.SetActive(true);
                _shirtImage.gameObject.SetActive(true);
                _armLImage.gameObject.SetActive(true);
                _armRImage.gameObject.SetActive(true);
                _torsoImage.gameObject.SetActive(true);
                _shirtLImage.uvRect = _uvValuesShirtL[partID];
                _shirtRImage.uvRect = _uvValuesShirtR[partID];
                _shirtImage.uvRect = _uvValuesShirt[partID];
                // Shirt and Skin share this placement: -20 in y at normal scale.
                _torsoRoot.offsetMin = new Vector2(_torsoRoot.offsetMin.x, -20.0f);
                _torsoRoot.offsetMax = new Vector2(_torsoRoot.offsetMax.x, -20.0f);
                _torsoRoot.localScale = Vector3.one;
                _body.SetActive(true);
                break;
            case CharacterLook.Part.Shoes:
                // As with beard, ID 0 hides the shoes but keeps the legs visible; the body is
                // shifted by 300 in y and scaled by 1.5.
                _shoesLImage.gameObject.SetActive(partID > 0);
                _shoesRImage.gameObject.SetActive(partID > 0);
                _legLImage.gameObject.SetActive(true);
                _legRImage.gameObject.SetActive(true);
                _shoesLImage.uvRect = _uvValuesShoesL[partID == 0 ? 0 : partID - 1];
                _shoesRImage.uvRect = _uvValuesShoesR[partID == 0 ? 0 : partID - 1];
                _torsoRoot.offsetMin = new Vector2(_torsoRoot.offsetMin.x, 300.0f);
                _torsoRoot.offsetMax = new Vector2(_torsoRoot.offsetMax.x, 300.0f);
                _torsoRoot.localScale = Vector3.one * 1.5f;
                _body.SetActive(true);
                break;
            case CharacterLook.Part.Skin:
                _torsoImage.gameObject.SetActive(true);
                _armLImage.gameObject.SetActive(true);
                _armRImage.gameObject.SetActive(true);
                _torsoRoot.offsetMin = new Vector2(_torsoRoot.offsetMin.x, -20.0f);
                _torsoRoot.offsetMax = new Vector2(_torsoRoot.offsetMax.x, -20.0f);
                _torsoRoot.localScale = Vector3.one;
                _body.SetActive(true);
                break;
            // Only the body container is shown, with every image hidden; _torsoRoot keeps its
            // previous placement.
            case CharacterLook.Part.Wheelchair:
                _body.SetActive(true);
                break;
            default:
                break;
        }
    }
}
