using TMPro;
using UnityEngine;

namespace Utilities.Localization
{
    /// <summary>
    /// Puts the localised text of its string ID into the text component beside it, at start and on Refresh.
    /// </summary>
    public class LocalizeThis : MonoBehaviour
    {
        [SerializeField] private string _strID;

        private void Start()
        {
            Refresh();
        }

        public void Refresh()
        {
            var text = GetComponent<TMP_Text>();
            if (text != null)
                text.text = _strID.Localize();
        }
    }

    public static class LocalizationExtensions
    {
        public static string Localize(this string id)
        {
            return Localizer.Instance[id];
        }
    }
}
