using TMPro;
using UnityEngine;

/// <summary>
/// The text of a clickable text element (its links are opened by OpenHyperlink beside it).
/// </summary>
[RequireComponent(typeof(TMP_Text))]
public class TMP_TextEventCheck : MonoBehaviour
{
    public void SetText(string text)
    {
        GetComponent<TMP_Text>().text = text;
    }
}
