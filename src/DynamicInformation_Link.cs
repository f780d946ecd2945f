/*
 * Passes link text on through the SetText method of the held TMP_TextEventCheck component.
 */
using UnityEngine;
using TMPro;

public class DynamicInformation_Link : MonoBehaviour
{
    [SerializeField]
    private TMP_TextEventCheck _TMP_TextEventCheck;

    public void Initialize(string text)
    {
        _TMP_TextEventCheck.SetText(text);
    }
}
