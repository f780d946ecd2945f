using DG.Tweening;
using UnityEngine;

/// <summary>
/// Shown while content loads; without instant it fades in or out over a quarter second.
/// </summary>
public class LoadingIndicator : MonoBehaviour
{
    [SerializeField] private CanvasGroup _canvasGroup = default;

    public void Show(bool instant)
    {
        _canvasGroup.DOKill(false);
        gameObject.SetActive(true);
        if (instant) _canvasGroup.alpha = 1f;
        else _canvasGroup.DOFade(1f, 0.25f);
    }

    public void Hide(bool instant)
    {
        _canvasGroup.DOKill(false);
        if (instant) gameObject.SetActive(false);
        else _canvasGroup.DOFade(0f, 0.25f).OnComplete(() => gameObject.SetActive(false));
    }
}
