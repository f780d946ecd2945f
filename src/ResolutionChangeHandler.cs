/*
 * Polls the screen size each frame and adapts the attached AspectRatioFitter and Camera only when
 * the size changes. Screens narrower than 1.7:1 enable the fitter and letterbox the camera to a
 * centred 16:9 band; wider screens disable the fitter and use the full viewport.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResolutionChangeHandler : MonoBehaviour
{
    /// <summary>
    /// Starting at zero forces the first Update to apply the layout.
    /// </summary>
    private int lastScreenWidth = 0;
    private int lastScreenHeight = 0;
    private AspectRatioFitter _fitter;
    private Camera _camera;

    
    void Awake()
    {
        _fitter = GetComponent<AspectRatioFitter>();
        _camera = GetComponent<Camera>();
    }
    void Update()
    {
        if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
        {
            lastScreenWidth = Screen.width;
            lastScreenHeight = Screen.height;
            float aspectRatio = (float)lastScreenWidth/(float)lastScreenHeight;
            if (aspectRatio < 1.7f)
            {
                if(_fitter != null)
                {
                    _fitter.enabled = true;                    
                    // Reset custom scale

                    GetComponent<RectTransform>().anchorMin = Vector2.zero;
                    GetComponent<RectTransform>().anchorMax = Vector2.one;
                    GetComponent<RectTransform>().sizeDelta = Vector2.zero;
                }

                if(_camera != null)
                {
                    // Viewport height is the screen aspect divided by 16:9, centred vertically: at
                    // 4:3, 1.333 / 1.778 gives 0.75, so the band starts at 0.125.
                    float targetHeight = aspectRatio/(16f/9f);
                    _camera.rect = new Rect(0,(1-targetHeight)*0.5f, 1f, targetHeight);
                }
            }
            else
            {
                if(_fitter != null)
                {
                    _fitter.enabled = false;
                    // In both branches the RectTransform is stretched to fill its parent with no
                    // size offset.
                    GetComponent<RectTransform>().anchorMin = Vector2.zero;
                    GetComponent<RectTransform>().anchorMax = Vector2.one;
                    GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            }

                if(_camera != null)
                {
                    _camera.rect = new Rect(0,0, 1f, 1f);
                }
            }
        }
    }
} 
