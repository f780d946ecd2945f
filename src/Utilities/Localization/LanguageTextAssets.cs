/*
 * Serializable pair linking a language string to a TextAsset field named LanguageJson.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;
using static UnityEngine.Rendering.DebugUI;

namespace Utilities.Localization
{
    [Serializable]
    struct LanguageTextAssets
    {
        public string Language;
        public TextAsset LanguageJson;
    }
}
