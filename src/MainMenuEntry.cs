using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the main menu: an icon, a label, an optional hint, and a button that reports the row's
/// entry type when clicked.
/// </summary>
public class MainMenuEntry : MonoBehaviour
{
    public enum EntryType
    {
        Join,
        StartGame,
        Settings,
        Designer,
        Help,
        Exit,
        PrivacySettings,
    }

    [SerializeField] private Button _button;
    [SerializeField] private Image _icon;
    [SerializeField] private TextMeshProUGUI _label;
    [SerializeField] private TextMeshProUGUI _hint;

    private EntryType _entryType;

    public event Action<EntryType> OnClicked;

    public void Init(EntryType entryType)
    {
        _entryType = entryType;
        _button.onClick.AddListener(() => OnClicked?.Invoke(_entryType));
    }

    public void SetColor(Color color)
    {
        _icon.color = color;
    }

    public void SetLabel(string label)
    {
        _label.text = label;
    }

    /// <summary>
    /// Without a hint the hint line is hidden.
    /// </summary>
    public void SetHint(string hint = null)
    {
        _hint.text = hint ?? "";
        _hint.gameObject.SetActive(hint != null);
    }

    public void SetInteractable(bool interactable)
    {
        _button.interactable = interactable;
    }
}
