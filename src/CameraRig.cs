using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds the camera: moves it to set positions, dollies it there over time, and, once initialised to
/// follow, keeps up with its follow target.
/// </summary>
public class CameraRig : MonoBehaviour
{
    [SerializeField] private Camera _camera;
    [SerializeField] private Transform _followTarget;
    [SerializeField] private float _followSpeed = 5.0f;

    private bool _following;
    private Tween _dollyTween;

    public void Initialize(bool followTarget)
    {
        _following = followTarget && _followTarget != null;
    }

    public void SetPosition(Vector3 localPosition)
    {
        _dollyTween.Kill();
        transform.localPosition = localPosition;
    }

    public void DollyTo(Vector3 localPosition, float duration)
    {
        _dollyTween.Kill();
        _dollyTween = transform.DOLocalMove(localPosition, duration).SetEase(Ease.InOutSine);
    }

    public float GetCurrentAspectRatio()
    {
        return _camera != null ? _camera.aspect : (float)Screen.width / Screen.height;
    }

    private void LateUpdate()
    {
        if (_following)
            transform.position = Vector3.Lerp(transform.position, _followTarget.position, Mathf.Clamp01(_followSpeed * Time.deltaTime));
    }
}
