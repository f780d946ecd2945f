/*
 * Applies the saved display settings at Awake; any PlayerPrefs key not yet stored falls back to
 * the current screen mode and resolution.
 */
using UnityEngine;

public class DisplayInitializer : MonoBehaviour
{
    private void Awake()
    {
        int fullscreen = PlayerPrefs.GetInt("Fullscreen", Screen.fullScreen ? 1 : 0);
        int width = PlayerPrefs.GetInt("Resolution_Width", Screen.currentResolution.width);
        int height = PlayerPrefs.GetInt("Resolution_Height", Screen.currentResolution.height);
        int refreshrate = PlayerPrefs.GetInt("Resolution_Refreshrate", Screen.currentResolution.refreshRate);

        // Fullscreen is stored as 1 or 0. Only 1 selects the borderless window mode before the
        // resolution call.
        if (fullscreen == 1)
        {
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;    
        }
        Screen.SetResolution(width, height, fullscreen == 1 ? true : false, refreshrate);
    }
}
