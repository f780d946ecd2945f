using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A toggle group that exposes the toggles registered with it.
/// </summary>
public class ToggleGroupPublicToggles : ToggleGroup
{
    public List<Toggle> Toggles => m_Toggles;
}
