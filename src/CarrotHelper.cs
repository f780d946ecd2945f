using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Small helpers shared by the menus, clocks and world input.
/// </summary>
public static class CarrotHelper
{
    /// <summary>
    /// A linear volume 0 to 1 as mixer decibels; 0 (or less) is -80 dB, silence.
    /// </summary>
    public static float FloatToDb(float linear)
    {
        return linear > 0.0001f ? 20.0f * Mathf.Log10(linear) : -80.0f;
    }

    /// <summary>
    /// Maps a value from one range onto another, e.g. 5 in 0..10 onto 100..200 gives 150.
    /// </summary>
    public static float Remap(float value, float from1, float to1, float from2, float to2)
    {
        return from2 + (value - from1) / (to1 - from1) * (to2 - from2);
    }

    public static bool IsPointerOverUIObject()
    {
        return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
    }

    /// <summary>
    /// 125 gives "02:05".
    /// </summary>
    public static string SecondsToClockStringMMSS(this int seconds)
    {
        return $"{seconds / 60:00}:{seconds % 60:00}";
    }

    /// <summary>
    /// 3900 gives "01:05".
    /// </summary>
    public static string SecondsToClockStringHHMM(this int seconds)
    {
        return $"{seconds / 3600:00}:{seconds / 60 % 60:00}";
    }
}
