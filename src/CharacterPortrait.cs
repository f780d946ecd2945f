/*
 * Renders a layered character face from stacked RawImages, one per facial part. Awake gives each
 * part its own material copy, and OnDestroy frees those copies. SetLook is the main path: it picks
 * each part's sprite region from the Inspector Rect arrays, shows or hides the optional parts,
 * selects a tone in each part's material, and applies either the normal colours or one flat
 * override colour. RandomizeLook rolls a random definition and feeds it to SetLook. SetEmpty
 * paints every part in the theme's dark blue and shows the question mark. Awake must run before
 * SetLook or SetEmpty so that material edits stay on this portrait.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterPortrait : MonoBehaviour
{
    /// <summary>
    /// Supplies the dark blue used by SetEmpty and the glasses colour looked up from GlassesTone.
    /// </summary>
    [SerializeField] private ColorTheme _colorTheme;
    /// <summary>
    /// Shown by SetEmpty and whenever a non-default override colour is used; hidden otherwise.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _questionMark;
    [Header("Head")]
    [SerializeField] private RawImage _headImage;
    [SerializeField] private RawImage _hairImage, _noseImage, _beardImage, _eyebrowsImage, _featuresImage, _glassesImage;
    [SerializeField] private RawImage _eyeImage, _mouthImage;

    [Header("UV Offsets Head")]
    [SerializeField] private Rect[] _uvValuesHairs;
    [SerializeField] private Rect[] _uvValuesNoses;
    [SerializeField] private Rect[] _uvValuesGlasses;
    [SerializeField] private Rect[] _uvValuesFeatures;
    [SerializeField] private Rect[] _uvValuesBeards;
    [SerializeField] private Rect[] _uvValuesEyebrows;

    /// <summary>
    /// With per-image copies, the SetInt, SetFloat and keyword calls below change only this
    /// portrait, not every image that shares the same material asset.
    /// </summary>
    private void Awake()
    {
        _headImage.material = UnityEngine.Object.Instantiate(_headImage.material);
        _hairImage.material = UnityEngine.Object.Instantiate(_hairImage.material);
        _beardImage.material = UnityEngine.Object.Instantiate(_beardImage.material);
        _eyebrowsImage.material = UnityEngine.Object.Instantiate(_eyebrowsImage.material);
        _featuresImage.material = UnityEngine.Object.Instantiate(_featuresImage.material);
        _noseImage.material = UnityEngine.Object.Instantiate(_noseImage.material);
        _glassesImage.material = UnityEngine.Object.Instantiate(_glassesImage.material);
        _eyeImage.material = UnityEngine.Object.Instantiate(_eyeImage.material);
        _mouthImage.material = UnityEngine.Object.Instantiate(_mouthImage.material);
    }

    /// <summary>
    /// Materials instantiated at runtime are not released with the GameObject, so the copies made
    /// in Awake are destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(_headImage.material);
        Destroy(_hairImage.material);
        Destroy(_beardImage.material);
        Destroy(_eyebrowsImage.material);
        Destroy(_featuresImage.material);
        Destroy(_noseImage.material);
        Destroy(_glassesImage.material);
        Destroy(_eyeImage.material);
        Destroy(_mouthImage.material);
    }

    /// <summary>
    /// Passing an override colour draws the random face as a one-colour silhouette with the
    /// question mark; leaving it default draws it normally.
    /// </summary>
    public void RandomizeLook(Color overrideColor = default)
    {
        CharacterLook.CharacterLookDefinition lookDefinition = new CharacterLook.CharacterLookDefinition();

        // Reseeds Unity's shared random generator with a value drawn from it, so every later
        // Random call continues from this new state.
        Random.InitState(Random.Range(0, 99999));

        lookDefinition.SkinTone = Random.Range(0, CharacterLook.AMOUNT_OF_SKINTONES);
        // Random.Range with int bounds excludes the maximum. With AMOUNT_OF_HAIRSTYLES of 5 the
        // result is 0 to 5, and 0 leaves the hair layer hidden.
        lookDefinition.HairStyle = Random.Range(0, CharacterLook.AMOUNT_OF_HAIRSTYLES+1);
        // About half of the portraits get beard style 0; the other half can still roll 0, because
        // this range starts at 0.
        if (Random.Range(0f, 1f) > 0.5f)
        {
            lookDefinition.BeardStyle = Random.Range(0, CharacterLook.AMOUNT_OF_BEARDSTYLES+1);
        }
        else
        {
            lookDefinition.BeardStyle = 0;
        }
        lookDefinition.HairTone = Random.Range(0, CharacterLook.AMOUNT_OF_HAIRTONES);
        // Clothing styles range from 1 to their count, and clothing tones from 0 to the count
        // minus one.
        lookDefinition.ShirtStyle = Random.Range(1, CharacterLook.AMOUNT_OF_SHIRTSTYLES + 1);
        int color = Random.Range(0, CharacterLook.AMOUNT_OF_CLOTHESTONES);
        lookDefinition.ShirtTone = color;
        lookDefinition.PantsStyle = Random.Range(1, CharacterLook.AMOUNT_OF_PANTSSTYLES + 1);
        color = Random.Range(0, CharacterLook.AMOUNT_OF_CLOTHESTONES);
        lookDefinition.PantsTone = color;
        lookDefinition.ShoeStyle = Random.Range(1, CharacterLook.AMOUNT_OF_SHOESSTYLES + 1);
        color = Random.Range(0, CharacterLook.AMOUNT_OF_CLOTHESTONES);
        lookDefinition.ShoesTone = color;
        // Facial, eyebrow and nose styles are always at least 1 here. SetLook needs this for
        // eyebrows and nose, which index with style minus one and have no zero case.
        lookDefinition.FacialStyle = Random.Range(1, CharacterLook.AMOUNT_OF_FACIALSTYLES+1);
        lookDefinition.EyebrowsStyle = Random.Range(1, CharacterLook.AMOUNT_OF_EYEBROWSSTYLES + 1);
        lookDefinition.NoseStyle = Random.Range(1, CharacterLook.AMOUNT_OF_NOSESTYLES + 1);
        // Half the time GlassesStyle is 0 and glasses are hidden; otherwise it is 1 to
        // AMOUNT_OF_GLASSESSTYLES. GlassesTone is rolled either way.
        if (Random.Range(0f, 1f) > 0.5f)
        {
            lookDefinition.GlassesStyle = Random.Range(1, CharacterLook.AMOUNT_OF_GLASSESSTYLES + 1);
        }
        else
        {
            lookDefinition.GlassesStyle = 0;
        }
        lookDefinition.GlassesTone = Random.Range(0, CharacterLook.AMOUNT_OF_GLASSESTONES);

        SetLook(lookDefinition, overrideColor);
    }

    /// <summary>
    /// Changes only colours, override flags and the question mark. uvRects and which layers are
    /// active keep whatever the last SetLook left.
    /// </summary>
    public void SetEmpty()
    {
        _headImage.color = _colorTheme.DarkBlue;
        _hairImage.color = _colorTheme.DarkBlue;
        _beardImage.color = _colorTheme.DarkBlue;
        _eyebrowsImage.color = _colorTheme.DarkBlue;
        _featuresImage.color = _colorTheme.DarkBlue;
        _noseImage.color = _colorTheme.DarkBlue;
        _glassesImage.color = _colorTheme.DarkBlue;
        _eyeImage.color = _colorTheme.DarkBlue;
        _mouthImage.color = _colorTheme.DarkBlue;

        _headImage.material.SetFloat("_UseOverrideColor", 1);
        _hairImage.material.SetFloat("_UseOverrideColor", 1);
        _beardImage.material.SetFloat("_UseOverrideColor", 1);
        _eyebrowsImage.material.SetFloat("_UseOverrideColor", 1);
        _featuresImage.material.SetFloat("_UseOverrideColor", 1);
        _noseImage.material.SetFloat("_UseOverrideColor", 1);
        _glassesImage.material.SetFloat("_UseOverrideColor", 1);
        _eyeImage.material.SetFloat("_UseOverrideColor", 1);
        _mouthImage.material.SetFloat("_UseOverrideColor", 1);

        _headImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _hairImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _beardImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _eyebrowsImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _featuresImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _noseImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _glassesImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _eyeImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _mouthImage.material.EnableKeyword("USE_OVERRIDECOLOR");

        _questionMark.gameObject.SetActive(true);
    }

    /// <summary>
    /// A style of 0 hides the beard, features, glasses or hair layer, while EyebrowsStyle and
    /// NoseStyle must be at least 1. An overrideColor equal to default, which is transparent black
    /// with all components zero, means no override.
    /// </summary>
    public void SetLook(CharacterLook.CharacterLookDefinition lookDefinition, Color overrideColor = default)
    {
        _beardImage.gameObject.SetActive(lookDefinition.BeardStyle>0);
        // For style 0 the layer is inactive but still gets element 0, so the index never becomes
        // -1.
        _beardImage.uvRect = _uvValuesBeards[lookDefinition.BeardStyle==0?0:lookDefinition.BeardStyle-1];
        _eyebrowsImage.uvRect = _uvValuesEyebrows[lookDefinition.EyebrowsStyle-1];
        _featuresImage.gameObject.SetActive(lookDefinition.FacialStyle>0);
        _featuresImage.uvRect = _uvValuesFeatures[lookDefinition.FacialStyle==0?0:lookDefinition.FacialStyle-1];
        _glassesImage.gameObject.SetActive(lookDefinition.GlassesStyle>0);
        _glassesImage.uvRect = _uvValuesGlasses[lookDefinition.GlassesStyle==0?0:lookDefinition.GlassesStyle-1];
        _hairImage.gameObject.SetActive(lookDefinition.HairStyle>0);
        _hairImage.uvRect = _uvValuesHairs[lookDefinition.HairStyle==0?0:lookDefinition.HairStyle-1];
        _noseImage.uvRect = _uvValuesNoses[lookDefinition.NoseStyle-1];
        // The integer _ArraySlice property receives the skin tone for head, features and nose, and
        // the hair tone for hair, beard and eyebrows. Glasses, eyes and mouth are not given one.
        _headImage.material.SetInt("_ArraySlice", lookDefinition.SkinTone);
        _hairImage.material.SetInt("_ArraySlice", lookDefinition.HairTone);
        _beardImage.material.SetInt("_ArraySlice", lookDefinition.HairTone);
        _eyebrowsImage.material.SetInt("_ArraySlice", lookDefinition.HairTone);
        _featuresImage.material.SetInt("_ArraySlice", lookDefinition.SkinTone);
        _noseImage.material.SetInt("_ArraySlice", lookDefinition.SkinTone);

        // Without an override, every layer is tinted white except glasses, which take the theme
        // colour for GlassesTone. With an override, every layer takes the override colour.
        _headImage.color = overrideColor==default? Color.white : overrideColor;
        _hairImage.color = overrideColor == default ? Color.white : overrideColor;
        _beardImage.color = overrideColor == default ? Color.white : overrideColor;
        _eyebrowsImage.color = overrideColor == default ? Color.white : overrideColor;
        _featuresImage.color = overrideColor == default ? Color.white : overrideColor;
        _noseImage.color = overrideColor == default ? Color.white : overrideColor;
        _glassesImage.color = overrideColor == default ? _colorTheme.GetGlassesColorFromID(lookDefinition.GlassesTone) : overrideColor;
        _eyeImage.color = overrideColor == default ? Color.white : overrideColor;
        _mouthImage.color = overrideColor == default ? Color.white : overrideColor;

        // The float flag is 0 for the default colour and 1 for any other colour, set on all nine
        // materials.
        _headImage.material.SetFloat("_UseOverrideColor", overrideColor == default? 0 : 1);
        _hairImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _beardImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _eyebrowsImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _featuresImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _noseImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _glassesImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _eyeImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);
        _mouthImage.material.SetFloat("_UseOverrideColor", overrideColor == default ? 0 : 1);


        _headImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _hairImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _beardImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _eyebrowsImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _featuresImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _noseImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _glassesImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _eyeImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        _mouthImage.material.EnableKeyword("USE_OVERRIDECOLOR");

        // This branch decides the keyword's final state: off for the default colour and on for any
        // other, matching the _UseOverrideColor float set above.
        if (overrideColor == default)
        {
            _headImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _hairImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _beardImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _eyebrowsImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _featuresImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _noseImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _glassesImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _eyeImage.material.DisableKeyword("USE_OVERRIDECOLOR");
            _mouthImage.material.DisableKeyword("USE_OVERRIDECOLOR");
        }
        else
        {
            _headImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _hairImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _beardImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _eyebrowsImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _featuresImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _noseImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _glassesImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _eyeImage.material.EnableKeyword("USE_OVERRIDECOLOR");
            _mouthImage.material.EnableKeyword("USE_OVERRIDECOLOR");
        }

        // Example: SetLook(def, Color.black) tints every layer black, sets the flag and keyword,
        // and shows the question mark; SetLook(def) shows the normal face with the question mark
        // hidden.
        _questionMark.gameObject.SetActive(overrideColor != default);
    }
}
