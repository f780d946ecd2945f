// Stand-in for UnityEngine.EventSystems.UIBehaviour and EventSystem: the current event system, the
// selected object, and IsPointerOverGameObject. There is no layout or rendering: an element's screen
// rectangle is its RectTransform's world corners under a screen-space Canvas, whose world xy are
// screen pixels (the root canvas is driven to cover the screen, as Unity does).
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        GameObject m_Selected;

        public static EventSystem current
        {
            get { s_Systems.RemoveAll(s => !s); return s_Systems.FirstOrDefault(); }
            set { s_Systems.Remove(value); s_Systems.Insert(0, value); }
        }


        protected override void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected override void OnDisable() => s_Systems.Remove(this);

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, null);
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => m_Selected = selected;

        /// <summary>True when the mouse is over an active UI element (a raycast-target Graphic or a Selectable) that no CanvasGroup or disabled Canvas hides from raycasts.</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 mouse = Input.mousePosition;
            foreach (var b in FindObjectsOfType<UIBehaviour>())
            {
                if (!(b is Graphic g && g.raycastTarget || b is Selectable) || !b.isActiveAndEnabled || !ReceivesRaycasts(b.gameObject)) continue;
                if (ScreenRect(b.transform as RectTransform) is Rect r && r.Contains(mouse)) return true;
            }
            return false;
        }

        /// <summary>Stand-in helper: false when an enabled CanvasGroup over go blocks raycasts or a Canvas over it is disabled.</summary>
        public static bool ReceivesRaycasts(GameObject go) =>
            CanvasGroup.Combined(go).blocksRaycasts && go.GetComponentsInParent<Canvas>(true).All(c => c.enabled);

        /// <summary>
        /// Stand-in helper: the screen rectangle (pixels, origin bottom left) of a RectTransform under a screen-space
        /// Canvas, from its world corners; null when it is not under one.
        /// </summary>
        public static Rect? ScreenRect(RectTransform rt)
        {
            if (rt == null) return null;
            var root = rt.GetComponentsInParent<Canvas>(true).LastOrDefault();
            if (root == null || root.renderMode == RenderMode.WorldSpace) return null;
            root.DriveToScreen();
            var c = new Vector3[4];
            rt.GetWorldCorners(c);
            return Rect.MinMaxRect(c.Min(v => v.x), c.Min(v => v.y), c.Max(v => v.x), c.Max(v => v.y));
        }
    }
}
