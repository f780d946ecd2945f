/*
 * Shows or hides a canvas group from a toggle; alpha, raycast blocking and interactivity all
 * follow the toggle's state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevelopUI : MonoBehaviour
{
    [SerializeField]
    private Toggle _toggleUIButton;
    [SerializeField]
    private CanvasGroup _canvas;

    private void Start()
    {
        _toggleUIButton.onValueChanged.AddListener(ToggleUI);
        // Toggle raises onValueChanged only when isOn changes, so the canvas is hidden here only
        // if the toggle started on.
        _toggleUIButton.isOn = false;
    }

    private void ToggleUI(bool show)
    {
        _canvas.alpha = show ? 1 : 0;
        _canvas.blocksRaycasts = show;
        _canvas.interactable = show;
    }
}
