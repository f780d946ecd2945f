/*
 * Highlights whichever object tagged AreaPortal is under the mouse. Each frame a ray from the main
 * camera, up to 100 units long, finds the portal; its material's _Intensity is tweened with
 * DOTween to the hover value and its child Canvas is shown. The previously hovered portal is
 * tweened back to the stored base intensity and its Canvas hidden, and so is the current one once
 * the cursor leaves.
 */
using DG.Tweening;

using UnityEngine;


public class AreaPortalController : MonoBehaviour
{
    [SerializeField]
    private float _mouseOverIntensity;
    [SerializeField]
    private float _mouseOverFadeSpeed;
    private float _initialIntensity;
    private GameObject _areaPortalGameObject = null;
    private Material _areaPortalMaterial = null;

    /// <summary>
    /// -1 marks the base intensity as not yet read, so the first hovered portal's _Intensity
    /// becomes the base for every portal afterwards.
    /// </summary>
    void Start() => _initialIntensity = -1;

    // Update is called once per frame
    void Update()
    {
        RaycastHit hit;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100f))
        {
            if (hit.collider.gameObject.tag == "AreaPortal")
            {
                // A portal reached straight from another one fades the other back first.
                if (_areaPortalMaterial != null && _areaPortalGameObject != hit.collider.gameObject)
                {
                    _areaPortalMaterial.DOFloat(_initialIntensity, "_Intensity", _mouseOverFadeSpeed);
                    _areaPortalGameObject.GetComponentInChildren<Canvas>().enabled = false;
                }
                _areaPortalMaterial = hit.collider.gameObject.GetComponent<MeshRenderer>().material;
                _areaPortalGameObject = hit.collider.gameObject;
                if (_initialIntensity == -1)
                {
                    _initialIntensity = _areaPortalMaterial.GetFloat("_Intensity");
                }

                _areaPortalMaterial.DOFloat(_mouseOverIntensity, "_Intensity", _mouseOverFadeSpeed);
                _areaPortalGameObject.GetComponentInChildren<Canvas>().enabled = true;
                return;
            }
        }

        if (_areaPortalMaterial != null)
        {
            _areaPortalMaterial.DOFloat(_initialIntensity, "_Intensity", _mouseOverFadeSpeed);
            _areaPortalGameObject.GetComponentInChildren<Canvas>().enabled = false;
        }
    }
}
