/*
 * A color choice button that stores its part and its index as ColorID. It shows one swatch or two,
 * depending on which SetColor overload was used, and switches its Toggle through SetOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorToneToggle : MonoBehaviour
{
    public CharacterLook.Part Part { get; private set; }
    [SerializeField]
    private Image _iconSingleColor = null;
    [SerializeField]
    private Image _iconColor1 = null;
    [SerializeField]
    private Image _iconColor2 = null;
    [HideInInspector]
    public int ColorID;

    public void SetOn(bool toggleOn)
    {
        GetComponent<Toggle>().isOn = toggleOn;
    }

    public void SetColor(CharacterLook.Part part, Color color)
    {
        Part = part;
        _iconSingleColor.color = color;
        _iconSingleColor.gameObject.SetActive(true);
        _iconColor1.gameObject.SetActive(false);
        _iconColor2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the single swatch and shows both halves.
    /// </summary>
    public void SetColor(CharacterLook.Part part, ColorTheme.ColorDouble color)
    {
        Part = part;
        _iconColor1.color = color.Color1;
        _iconColor2.color = color.Color2;
        _iconSingleColor.gameObject.SetActive(false);
        _iconColor1.gameObject.SetActive(true);
        _iconColor2.gameObject.SetActive(true);
    }
}
