/*
 * Turns a character look, which is a set of integer style and tone indices, into shader properties
 * on the character's part renderers, and converts that set to and from a comma-separated string.
 * GatherMaterials caches a per-renderer material for the body, face, hair and skin parts, and it
 * must run before SetLook; Awake runs it, and so does the start of GenerateRandomLook. SetLook
 * stores the definition, pushes each field through a Set helper that writes material properties,
 * and then copies the values into the serialized inspector fields. GenerateRandomLook reseeds
 * Unity's global random generator, draws every field, and applies the result through SetLook.
 * Facial expression and hand pose have their own setters, which change only the mouth and skin
 * materials.
 */
using System;
using System.IO;
using Basics;
using Newtonsoft.Json;
using UnityEngine;

public class CharacterLook : MonoBehaviour
{
    public enum Part
    {
        // Have to match the order of the parts created in unity
        Hair,
        Beard,
        Facial,
        Eyebrows,
        Nose,
        Shirt,
        Pants,
        Shoes,
        Glasses,
        Skin,
        Wheelchair,
    }

    /// <summary>
    /// These bounds scale the random ranges in GenerateRandomLook. With a value of 100, size draws
    /// 40 to 59 and weight draws 0 to 49.
    /// </summary>
    public static int MAX_BODY_SIZE = 100;

    public static int MAX_BODY_WEIGHT = 100;

    /// <summary>
    /// These are variant counts that GenerateRandomLook uses as Random.Range bounds. The integer
    /// overload excludes its maximum, so a count N with lower bound 0 yields 0 to N-1, and the N +
    /// 1 bounds used below yield values up to N.
    /// </summary>
    public static int AMOUNT_OF_MOUTHES = 13;
    public static int AMOUNT_OF_HAIRTONES = 14;
    public static int AMOUNT_OF_SKINTONES = 8;
    public static int AMOUNT_OF_HAIRSTYLES = 24;
    public static int AMOUNT_OF_BEARDSTYLES = 10;
    public static int AMOUNT_OF_NOSESTYLES = 10;
    public static int AMOUNT_OF_GLASSESSTYLES = 9;
    public static int AMOUNT_OF_GLASSESTONES = 6;
    public static int AMOUNT_OF_EYEBROWSSTYLES = 10;
    public static int AMOUNT_OF_FACIALSTYLES = 10;
    public static int AMOUNT_OF_SHIRTSTYLES = 16;
    public static int AMOUNT_OF_CLOTHESTONES = 15;
    public static int AMOUNT_OF_PANTSSTYLES = 15;
    public static int AMOUNT_OF_SHOESSTYLES = 14;
    public static int AMOUNT_OF_WHEELCHAIRSTYLES = 0;
    public static int AMOUNT_OF_VOICEPITCHES = 2;

    /// <summary>
    /// The IDs are looked up once, so SetSkinTone and SetHairStyle can set the tone on every
    /// material without converting the property name on each call.
    /// </summary>
    private static readonly int SkintoneProp = Shader.PropertyToID("_Skintone");
    private static readonly int HairtoneProp = Shader.PropertyToID("_Hairtone");
    

    /// <summary>
    /// A plain value bundle describing one look. Because it is a struct, the copy passed to SetLook
    /// and the one returned by GetCurrentLookDefinition are independent of the stored value.
    /// </summary>
    [Serializable]
    public struct CharacterLookDefinition
    {
        public int BodySize;
        public int BodyWeight;
        public int SkinTone;
        public int HairTone;
        public int HairStyle;
        public int BeardStyle;
        public int FacialStyle;
        public int EyebrowsStyle;
        public int NoseStyle;
        public int ShirtStyle;
        public int ShirtTone;
        public int PantsStyle;
        public int PantsTone;
        public int ShoeStyle;
        public int ShoesTone;
        public int GlassesStyle;
        public int GlassesTone;
        public int VoicePitch;
        public int WheelchairStyle;
        public int WheelchairTone;

        /// <summary>
        /// Writes 18 decimal integers joined by commas, in this fixed order, and
        /// DeserializeFromString reads them back by position. For example, skin 3, hair tone 5 and
        /// everything else 0 gives "3,5,0,...". Adding or moving a field here needs the same change
        /// to the token indices there. WheelchairStyle and WheelchairTone are not written, so they
        /// come back as 0.
        /// </summary>
        public string SerializeToString()
        {
            StringWriter writer = new StringWriter();

            writer.Write(SkinTone);
            writer.Write(',');

            writer.Write(HairTone);
            writer.Write(',');

            writer.Write(HairStyle);
            writer.Write(',');

            writer.Write(BeardStyle);
            writer.Write(',');

            writer.Write(FacialStyle);
            writer.Write(',');

            writer.Write(EyebrowsStyle);
            writer.Write(',');

            writer.Write(NoseStyle);
            writer.Write(',');

            writer.Write(ShirtStyle);
            writer.Write(',');

            writer.Write(ShirtTone);
            writer.Write(',');

            writer.Write(PantsStyle);
            writer.Write(',');

            writer.Write(PantsTone);
            writer.Write(',');

            writer.Write(ShoeStyle);
            writer.Write(',');

            writer.Write(ShoesTone);
            writer.Write(',');

            writer.Write(GlassesStyle);
            writer.Write(',');

            writer.Write(GlassesTone);
            writer.Write(',');

            writer.Write(VoicePitch);
            writer.Write(',');

            writer.Write(BodySize);
            writer.Write(',');

            writer.Write(BodyWeight);

            return writer.ToString();
        }

        /// <summary>
        /// Splits on commas and parses each token by its position. A token that is not an integer
        /// leaves its field at 0, because int.TryParse outputs 0 on failure. A position past the
        /// end of the array reads as "1" through GetValueAtID; for example, with 16 tokens BodySize
        /// and BodyWeight both become 1. A null string throws in Split.
        /// </summary>
        public static CharacterLookDefinition DeserializeFromString(string str)
        {
            CharacterLookDefinition newLook = new CharacterLookDefinition();

            var tokens = str.Split(',');

            int.TryParse(GetValueAtID(tokens, 0), out newLook.SkinTone);
            int.TryParse(GetValueAtID(tokens, 1), out newLook.HairTone);
            int.TryParse(GetValueAtID(tokens, 2), out newLook.HairStyle);
            int.TryParse(GetValueAtID(tokens, 3), out newLook.BeardStyle);
            int.TryParse(GetValueAtID(tokens, 4), out newLook.FacialStyle);
            int.TryParse(GetValueAtID(tokens, 5), out newLook.EyebrowsStyle);
            int.TryParse(GetValueAtID(tokens, 6), out newLook.NoseStyle);
            int.TryParse(GetValueAtID(tokens, 7), out newLook.ShirtStyle);
            int.TryParse(GetValueAtID(tokens, 8), out newLook.ShirtTone);
            int.TryParse(GetValueAtID(tokens, 9), out newLook.PantsStyle);
            int.TryParse(GetValueAtID(tokens, 10), out newLook.PantsTone);
            int.TryParse(GetValueAtID(tokens, 11), out newLook.ShoeStyle);
            int.TryParse(GetValueAtID(tokens, 12), out newLook.ShoesTone);
            int.TryParse(GetValueAtID(tokens, 13), out newLook.GlassesStyle);
            int.TryParse(GetValueAtID(tokens, 14), out newLook.GlassesTone);
            // Some characters don't have a voicepin yet
            int.TryParse(GetValueAtID(tokens, 15), out newLook.VoicePitch);

            int.TryParse(GetValueAtID(tokens, 16), out newLook.BodySize);
            int.TryParse(GetValueAtID(tokens, 17), out newLook.BodyWeight);
            // Any token count other than 18 saves the parsed look back to PlayerPrefs in the
            // 18-value format, under "LookDefinition" followed by the "debugprofile" argument. The
            // look is still returned as parsed.
            if (tokens.Length != 18)
            {
                string lastProfile = HelperFunctions.GetArg("debugprofile");
                PlayerPrefs.SetString("LookDefinition"+lastProfile, newLook.SerializeToString());
                PlayerPrefs.Save();
                Debug.LogWarning("CharacterLook DeserializeFromString ERROR: Count missmatch. Using Default Value");
            }
            return newLook;
        }
    }

    /// <summary>
    /// A positional read that tolerates short input: an index beyond the array returns the string
    /// "1", which parses to 1, not 0.
    /// </summary>
    private static string GetValueAtID(string[] values, int ID)
    {
        if(values.Length > ID)
            return values[ID];
        else
        {
            return "1";
        }
    }

    /// <summary>
    /// SetGlassesStyle uses this to convert a glasses tone index into a Color, so it must be
    /// assigned before SetLook runs.
    /// </summary>
    [SerializeField]
    private ColorTheme _colorTheme;

    /// <summary>
    /// These are inspector-visible copies of the current look. SetLook overwrites them after
    /// applying each part, and GenerateRandomLook writes _emotion. The Range attributes only limit
    /// inspector sliders, not values assigned from code.
    /// </summary>
    [Range(0, 10)] [SerializeField]
    private int _bodyWeight;
    [Header("Body Parts")] [SerializeField] private GameObject _bodypart_ClothingUpper;
    [SerializeField] private GameObject _bodypart_ClothingLower;
    [SerializeField] private GameObject _bodypart_Shoes;
    /// <summary>
    /// GatherMaterials caches the materials of the renderers in _bodyparts, _faceparts and
    /// _hairparts, so every element needs a Renderer.
    /// </summary>
    [SerializeField] private GameObject[] _bodyparts;
    /// <summary>
    /// GatherMaterials fills this array, index-aligned with _bodyparts.
    /// </summary>
    private Material[] _bodyMaterials;

    [Range(0, 7)] [SerializeField]
    private int _skinTone;
    [Range(0, 7)] [SerializeField]
    private int _hairTone;
    [Range(0, 25)] [SerializeField]
    private int _hairStyle;
    [Range(0, 4)] [SerializeField]
    private int _beardStyle;
    [Range(0, 4)] [SerializeField]
    private int _facialStyle;
    [Range(0, 6)] [SerializeField]
    private int _eyebrowsStyle;
    [Range(0, 4)] [SerializeField]
    private int _noseStyle;

    /// <summary>
    /// The style setters target these named face parts directly: the mouth gets the expression, the
    /// feature and nose parts get face styles, and the glasses part gets both a style and a color.
    /// </summary>
    [Header("Face Parts")] [SerializeField] private GameObject _facepart_eyes;
    [SerializeField] private GameObject _facepart_feature;
    [SerializeField] private GameObject _facepart_glasses;
    [SerializeField] private GameObject _facepart_mouth;
    [SerializeField] private GameObject _facepart_nose;
    [SerializeField] private GameObject[] _faceparts;
    private Material[] _faceMaterials;

    [Header("Shirt Colors")] [Range(0, 8)] [SerializeField]
    private int _shirtStyle;
    [Range(0, 13)] [SerializeField]
    private int _shirtTone;
    [Header("Pants Colors")] [Range(0, 6)] [SerializeField]
    private int _pantsStyle;
    [Range(0, 13)] [SerializeField]
    private int _pantsTone;
    [Header("Shoe Colors")] [Range(0, 7)] [SerializeField]
    private int _shoeStyle;
    [Range(0, 13)] [SerializeField]
    private int _shoesTone;

    [Header("Emotion")] [Range(0, 12)] [SerializeField]
    private int _emotion;
    
    [Header("Glasses")] [Range(0, 2)] [SerializeField]
    private int _glassesStyle;
    [Range(0, 5)] [SerializeField]
    private int _glassesTone;
    
    [Range(140, 220)] [SerializeField] private int _bodySize = 140;
    [Range(0, 1)] [SerializeField] private int _voicePitch = 0;

    [Header("Hair Parts")] [SerializeField]
    private GameObject _hairpart_beard;
    [SerializeField] private GameObject _hairpart_eyebrows;
    [SerializeField] private GameObject _hairpart_hair;
    [SerializeField] private GameObject[] _hairparts;
    private Material[] _hairMaterials;

    [Header("Skin Parts")] [SerializeField]
    private GameObject _skin;
    private Material _skinMaterial;
    
    /// <summary>
    /// GetHeadRoot and GetHeadScaleTransform return these as they are; this class never moves or
    /// scales them.
    /// </summary>
    [SerializeField] private Transform _headRoot;
    [SerializeField] private Transform _headScale;

    /// <summary>
    /// Holds the last definition given to SetLook and is all zeros until then. GetCurrentLookString
    /// serializes this field, not the inspector copies.
    /// </summary>
    private CharacterLookDefinition _currentLookDefinition;

    private MaterialPropertyBlock _propBlock;
    private Renderer _renderer;
    
    /// <summary>
    /// Caching the materials on creation lets SetLook be called right after the character is
    /// instantiated.
    /// </summary>
    private void Awake()
    {
        GatherMaterials();
    }

    /// <summary>
    /// Reading Renderer.material gives each renderer its own material instance, so changes made
    /// here affect only this character and not the shared asset. Calling this again, as
    /// GenerateRandomLook does, returns the same instances. A null array entry or a part without a
    /// Renderer throws.
    /// </summary>
    private void GatherMaterials()
    {
        _bodyMaterials = new Material[_bodyparts.Length];
        for (int i = 0; i < _bodyparts.Length; i++)
        {
            Renderer r = _bodyparts[i].GetComponent<Renderer>();
            _bodyMaterials[i] = r.material;
        }
        
        _faceMaterials = new Material[_faceparts.Length];
        for (int i = 0; i < _faceparts.Length; i++)
        {
            Renderer r = _faceparts[i].GetComponent<Renderer>();
            _faceMaterials[i] = r.material;
        }

        _hairMaterials = new Material[_hairparts.Length];
        for (int i = 0; i < _hairparts.Length; i++)
        {
            Renderer r = _hairparts[i].GetComponent<Renderer>();
            _hairMaterials[i] = r.material;
        }
        
        _skinMaterial = _skin.GetComponent<Renderer>().material;
    }

    public Transform GetHeadRoot()
    {
        return _headRoot;
    }
    
    public Transform GetHeadScaleTransform()
    {
        return _headScale;
    }

    public string GetCurrentLookString()
    {
        var def = _currentLookDefinition;
        return def.SerializeToString();
    }

    public CharacterLookDefinition GetCurrentLookDefinition()
    {
        return _currentLookDefinition;
    }

    /// <summary>
    /// Builds a random look and applies it. With seedString, the seed is the string's hash code;
    /// otherwise it is a value from 0 to 99998 drawn from the current global state.
    /// </summary>
    public CharacterLookDefinition GenerateRandomLook(string seedString = null)
    {
        // Re-gathering here means this method works even if Awake has not run yet.
        GatherMaterials();
        
        CharacterLookDefinition charLook = new CharacterLookDefinition();
        int ownseed = UnityEngine.Random.Range(0, 99999);
        if(seedString != null)
        {
            ownseed = seedString.GetHashCode();
        }
        // This reseeds Unity's global generator, which affects later Random calls anywhere. The
        // draws below consume the seeded sequence in order, so reordering or inserting a Range
        // call changes the look that every existing seed produces.
        UnityEngine.Random.InitState(ownseed);

        //Yeah this is super ugly.
        int bodySize = UnityEngine.Random.Range((int)(MAX_BODY_SIZE*0.4f),(int)(MAX_BODY_SIZE*0.6f));
        // With MAX_BODY_SIZE at 100, the size line above is Range(40, 60), giving 40 to 59. Weight
        // uses Range(0, 50), giving 0 to 49.
        int weightValue = UnityEngine.Random.Range(0, MAX_BODY_WEIGHT/2);
        int skinIndex = UnityEngine.Random.Range(0, AMOUNT_OF_SKINTONES);
        // Adding 1 to the count gives 0 to 24 here. The beard likewise gets 0 to 10 when its coin
        // flip passes and stays 0 otherwise.
        int hairstyleIndex = UnityEngine.Random.Range(0, AMOUNT_OF_HAIRSTYLES + 1);
        int beardstyleindex = 0;
        // The flip decides whether the beard draw happens at all. That changes how many values are
        // consumed, but the result stays deterministic for a given seed.
        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
        {
            beardstyleindex = UnityEngine.Random.Range(0, AMOUNT_OF_BEARDSTYLES + 1);
        }

        int hairColorIndex = UnityEngine.Random.Range(0, AMOUNT_OF_HAIRTONES);
        // Shirt, pants, shoe, facial, eyebrow and nose styles start at 1, so 0 is never drawn for
        // them; shirts, for example, get 1 to 16.
        int shirtstyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_SHIRTSTYLES + 1);
        int shirtcolorIndex = UnityEngine.Random.Range(0, AMOUNT_OF_CLOTHESTONES);
        int pantsstyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_PANTSSTYLES + 1);
        int pantscolorIndex = UnityEngine.Random.Range(0, AMOUNT_OF_CLOTHESTONES);
        int shoesstyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_SHOESSTYLES + 1);
        int shoescolorIndex = UnityEngine.Random.Range(0, AMOUNT_OF_CLOTHESTONES);

        int facialstyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_FACIALSTYLES + 1);
        int eyebrowstyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_EYEBROWSSTYLES + 1);
        int nosestyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_NOSESTYLES + 1);

        int glassesstyleIndex = 0;
        // Glasses stay at style 0 unless this flip passes; then they get 1 to 9.
        if (UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
        {
            glassesstyleIndex = UnityEngine.Random.Range(1, AMOUNT_OF_GLASSESSTYLES + 1);
        }

        int glassescolorIndex = UnityEngine.Random.Range(0, AMOUNT_OF_GLASSESTONES);

        int voicepitch = UnityEngine.Random.Range(0, AMOUNT_OF_VOICEPITCHES);
        
        // The expression draws 0 to 6, is cast to Character.EmotionState and is applied to the
        // mouth immediately. It is not part of the definition, so serialization does not keep it.
        int facialExpressionIndex = UnityEngine.Random.Range(0, 7);
        _emotion = facialExpressionIndex;
        SetFacialExpression((Character.EmotionState)facialExpressionIndex);

        
        charLook.BodySize = bodySize;
        charLook.BodyWeight = weightValue;
        charLook.SkinTone = skinIndex;
        charLook.HairStyle = hairstyleIndex;
        charLook.BeardStyle = beardstyleindex;
        charLook.HairTone = hairColorIndex;
        charLook.ShirtStyle = shirtstyleIndex;
        charLook.ShirtTone = shirtcolorIndex;
        charLook.PantsStyle = pantsstyleIndex;
        charLook.PantsTone = pantscolorIndex;
        charLook.ShoeStyle = shoesstyleIndex;
        charLook.ShoesTone = shoescolorIndex;
        charLook.FacialStyle = facialstyleIndex;
        charLook.EyebrowsStyle = eyebrowstyleIndex;
        charLook.NoseStyle = nosestyleIndex;
        charLook.GlassesStyle = glassesstyleIndex;
        charLook.GlassesTone = glassescolorIndex;
        charLook.VoicePitch = voicepitch;

        // SetLook records charLook as the current look, so the returned value matches what is
        // displayed.
        SetLook(charLook);
        return charLook;
    }

    /// <summary>
    /// Applies each part in turn and then copies the values into the inspector fields. VoicePitch
    /// is only stored; it is not written to any material. This needs the material arrays cached by
    /// GatherMaterials and a Character component on this object or a parent.
    /// </summary>
    public void SetLook(CharacterLookDefinition lookdef)
    {
        _currentLookDefinition = lookdef;
        // Set Body Shape
        SetBody(lookdef.BodySize,lookdef.BodyWeight);
        this._bodyWeight = lookdef.BodyWeight;
        this._bodySize = lookdef.BodySize;


        // Set Body Skin Color
        SetSkinTone(lookdef.SkinTone);
        this._skinTone = lookdef.SkinTone;

        // Set Hair Style Color
        SetHairStyle(lookdef.HairStyle, lookdef.BeardStyle, lookdef.HairTone);
        this._hairStyle = lookdef.HairStyle;
        this._beardStyle = lookdef.BeardStyle;
        this._hairTone = lookdef.HairTone;
        
        // Set Body clothing 
        SetShirtStyle(lookdef.ShirtStyle, lookdef.ShirtTone);
        this._shirtStyle = lookdef.ShirtStyle;
        this._shirtTone = lookdef.ShirtTone;
        SetPantsStyle(lookdef.PantsStyle, lookdef.PantsTone);
        this._pantsStyle = lookdef.PantsStyle;
        this._pantsTone = lookdef.PantsTone;
        // Set Feet Clothing
        SetShoesStyle(lookdef.ShoeStyle, lookdef.ShoesTone);
        this._shoeStyle = lookdef.ShoeStyle;
        this._shoesTone = lookdef.ShoesTone;

        // Change Facial Features
        SetFaceStyle( lookdef.FacialStyle, lookdef.EyebrowsStyle, lookdef.NoseStyle);
        this._facialStyle = lookdef.FacialStyle;
        this._eyebrowsStyle = lookdef.EyebrowsStyle;
        this._noseStyle = lookdef.NoseStyle;
        
        SetGlassesStyle(lookdef.GlassesStyle,lookdef.GlassesTone);
        this._glassesStyle = lookdef.GlassesStyle;
        this._glassesTone  = lookdef.GlassesTone;
        this._voicePitch = lookdef.VoicePitch;
    }
    
    /// <summary>
    /// Maps an emotion to a mouth index written to the mouth material's _Style, keeping the value
    /// between 1 and 13 to match AMOUNT_OF_MOUTHES. Happy and HappyBlush share 13, Laughing and
    /// Excited share 12, and Neutral or any unlisted state uses 1.
    /// </summary>
    public void SetFacialExpression(Character.EmotionState emotionState)
    {
        var expressionInt = 1;
        
        switch (emotionState)
        {
            case Character.EmotionState.Neutral:
                expressionInt = 1;
                break;
            case Character.EmotionState.Happy:
                expressionInt = 13;
                break;
            case Character.EmotionState.HappyBlush:
                expressionInt = 13;
                break;
            case Character.EmotionState.Laughing:
                expressionInt = 12;
                break;
            case Character.EmotionState.Excited:
                expressionInt = 12;
                break;
            case Character.EmotionState.Unpleased:
                expressionInt = 11;
                break;
            case Character.EmotionState.Angry:
                expressionInt = 10;
                break;
            case Character.EmotionState.Suprised:
                expressionInt = 9;
                break;
            case Character.EmotionState.Scared:
                expressionInt = 8;
                break;
            case Character.EmotionState.Ashamed:
                expressionInt = 7;
                break;
            case Character.EmotionState.PlayfulFlirty:
                expressionInt = 6;
                break;
            case Character.EmotionState.Sleepy:
                expressionInt = 5;
                break;
            case Character.EmotionState.Sad:
                expressionInt = 4;
                break;
            case Character.EmotionState.SadCrying:
                expressionInt = 3;
                break;
            case Character.EmotionState.Mischievous:
                expressionInt = 2;
                break;
            default:
                expressionInt = 1;
                break;
        }

        SetMaterialProperty(_facepart_mouth, "_Style", expressionInt);
    }
    
    /// <summary>
    /// Converts the pose to an index from 0 to 4, with unlisted poses falling back to 0. The index
    /// is written to _HandPoseL, _HandPoseR or both on the skin material; a side other than Left,
    /// Right or Both changes nothing.
    /// </summary>
    public void SetHandPose(Character.HandPose pose, Character.BodySide side)
    {
        var poseInt = 0;
        
        // Normal, Spread, ThumbUp, Point, Open
        switch (pose)
        {
            case Character.HandPose.Normal:
                poseInt = 0;
                break;
            case Character.HandPose.Spread:
                poseInt = 1;
                break;
            case Character.HandPose.ThumbUp:
                poseInt = 2;
                break;
            case Character.HandPose.Point:
                poseInt = 3;
                break;
            case Character.HandPose.Open:
                poseInt = 4;
                break;
            default:
                poseInt = 0;
                break;
        }
        
        if (side == Character.BodySide.Both ||  side == Character.BodySide.Left)
        {
            SetMaterialProperty(_skin, "_HandPoseL", poseInt);
        }

        if (side == Character.BodySide.Both ||  side == Character.BodySide.Right)
        {
            SetMaterialProperty(_skin, "_HandPoseR", poseInt);
        }
    }
    
    /// <summary>
    /// Writes through Renderer.material, the per-renderer instance, so the change stays on this
    /// character. GetComponent runs on every call, and a missing Renderer throws.
    /// </summary>
    void SetMaterialProperty(GameObject gameObject, string property, int value)
    {
        _propBlock = new MaterialPropertyBlock();
        _renderer = gameObject.GetComponent<Renderer>();
        _renderer.material.SetInt(property, value);

    }
    
    /// <summary>
    /// Color overload, used here for the glasses tint.
    /// </summary>
    void SetMaterialProperty(GameObject gameObject, string property, Color value)
    {
        _propBlock = new MaterialPropertyBlock();
        _renderer = gameObject.GetComponent<Renderer>();
        _renderer.material.SetColor(property, value);

    }

    /// <summary>
    /// Weight goes to both clothing layers and the skin so all three get the same value. Size goes
    /// to the parent Character, and the call throws if no Character exists up the hierarchy.
    /// </summary>
    private void SetBody(int bodysize, int bodyweight)
    {
        SetMaterialProperty(_bodypart_ClothingLower, "_bodyweight", bodyweight);
        SetMaterialProperty(_bodypart_ClothingUpper, "_bodyweight", bodyweight);
        SetMaterialProperty(_skin, "_bodyweight", bodyweight);

        gameObject.GetComponentInParent<Character>().SetSize(bodysize);
    }

    /// <summary>
    /// Tone is set on every face material as well as the body skin, using the cached instances
    /// rather than SetMaterialProperty.
    /// </summary>
    private void SetSkinTone(int intValue)
    {
        for (int i = 0; i < _faceMaterials.Length; i++)
        {
            _faceMaterials[i].SetInt(SkintoneProp, intValue);
        }
        _skinMaterial.SetInt(SkintoneProp, intValue);
    }

    /// <summary>
    /// Hair and beard styles are set on their own renderers, while the tone goes to every cached
    /// material in _hairparts.
    /// </summary>
    private void SetHairStyle(int hairStyleValue, int beardStyleValue, int toneValue)
    {
        SetMaterialProperty(_hairpart_hair, "_Style", hairStyleValue);

        SetMaterialProperty(_hairpart_beard, "_Style", beardStyleValue);

        for (int i = 0; i < _hairMaterials.Length; i++)
        {
            _hairMaterials[i].SetInt(HairtoneProp, toneValue);
        }
    }

    /// <summary>
    /// The eyebrow renderer is one of the hair parts, but its style is set here together with the
    /// face features.
    /// </summary>
    private void SetFaceStyle(int facialStyle, int eyebrowsStyle, int noseStyle)
    {
        SetMaterialProperty(_facepart_feature, "_Style", facialStyle);

        SetMaterialProperty(_facepart_nose, "_Style", noseStyle);

        SetMaterialProperty(_hairpart_eyebrows, "_Style", eyebrowsStyle);
    }

    /// <summary>
    /// Unlike clothing, the glasses tone is turned into a Color through _colorTheme before it
    /// reaches the shader. Style 0 is what GenerateRandomLook uses for no glasses.
    /// </summary>
    private void SetGlassesStyle(int glassesStyle, int toneValue)
    {
        SetMaterialProperty(_facepart_glasses,"_Style", glassesStyle);

        SetMaterialProperty(_facepart_glasses,"_Color", _colorTheme.GetGlassesColorFromID(toneValue));
    }
    
    /// <summary>
    /// Clothing passes both style and tone as raw indices, so the shader receives the index, not a
    /// color.
    /// </summary>
    private void SetShirtStyle(int styleValue, int toneValue)
    {
        SetMaterialProperty(_bodypart_ClothingUpper,"_Style", styleValue);
        SetMaterialProperty(_bodypart_ClothingUpper,"_Tone", toneValue);
    }

    /// <summary>
    /// Follows the same pattern as SetShirtStyle, for the lower clothing part.
    /// </summary>
    private void SetPantsStyle(int styleValue, int toneValue)
    {
        SetMaterialProperty(_bodypart_ClothingLower, "_Style", styleValue);
        SetMaterialProperty(_bodypart_ClothingLower, "_Tone", toneValue);
    }

    /// <summary>
    /// Follows the same pattern as SetShirtStyle, for the shoes.
    /// </summary>
    private void SetShoesStyle(int styleValue, int toneValue)
    {
        SetMaterialProperty(_bodypart_Shoes, "_Style", styleValue);
        SetMaterialProperty(_bodypart_Shoes, "_Tone", toneValue);
    }
}
