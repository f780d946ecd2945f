// Stand-in for TextMesh Pro's text components (outside code): value holders for the text the game sets,
// with the <link="id">text</link> tags of the text parsed into textInfo.linkInfo, and
// TMP_TextUtilities.FindIntersectingLink for clicks on them.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        TMP_TextInfo m_TextInfo;

        public virtual string text { get => m_text; set { m_text = value ?? ""; m_TextInfo = null; } }
        public void SetText(string sourceText) => text = sourceText;
        public bool richText { get; set; } = true;
        /// <summary>Parsed from the text on demand (there is no mesh to update).</summary>
        public TMP_TextInfo textInfo => m_TextInfo ??= new TMP_TextInfo(this);
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_TextInfo
    {
        static readonly Regex Link = new Regex("<link=[\"']?([^\"'>]*)[\"']?>(.*?)</link>", RegexOptions.Singleline);

        public TMP_Text textComponent;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo;

        public TMP_TextInfo(TMP_Text component)
        {
            textComponent = component;
            var links = new List<TMP_LinkInfo>();
            if (component.richText)
                foreach (Match m in Link.Matches(component.text))
                    links.Add(new TMP_LinkInfo { textComponent = component, id = m.Groups[1].Value });
            linkInfo = links.ToArray();
            linkCount = linkInfo.Length;
        }
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        internal string id;
        public string GetLinkID() => id ?? "";
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// The index of the link under a screen position, or -1. With no layout, the text's screen rectangle is
        /// split into as many equal horizontal bands as it has links, top to bottom in link order; so a text with
        /// one link has it everywhere. Only texts under a screen-space Canvas have a screen rectangle.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var n = text.textInfo.linkCount;
            if (n == 0 || !(EventSystem.ScreenRect(text.rectTransform) is Rect r) || !r.Contains(position)) return -1;
            return Mathf.Clamp((int)((r.yMax - position.y) / r.height * n), 0, n - 1);
        }
    }
}
