// Stand-in for UnityEngine.Canvas and CanvasGroup, and UnityEngine.UI's CanvasScaler and GraphicRaycaster:
// value holders. A root screen-space Canvas drives its RectTransform to cover the screen (world xy =
// screen pixels), as Unity does; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>(true) == null;

        void OnEnable() => DriveToScreen();

        /// <summary>Stand-in helper: a root screen-space canvas covers the screen, its centre at the screen's centre.</summary>
        internal void DriveToScreen()
        {
            if (renderMode == RenderMode.WorldSpace || !isRootCanvas || !(transform is RectTransform rt)) return;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.rotation = Quaternion.identity;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        /// <summary>Stand-in helper: the effect of the enabled groups over go (alpha multiplied, flags and-ed), up to one that ignores its parents.</summary>
        public static (float alpha, bool interactable, bool blocksRaycasts) Combined(GameObject go)
        {
            (float alpha, bool interactable, bool blocksRaycasts) r = (1f, true, true);
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>().Where(g => g.enabled))
                {
                    r = (r.alpha * g.alpha, r.interactable && g.interactable, r.blocksRaycasts && g.blocksRaycasts);
                    if (g.ignoreParentGroups) return r;
                }
            return r;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour { }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : EventSystems.UIBehaviour { }
}
