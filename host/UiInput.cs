// What a user's click, typing, pick and slide on a UI element do (the host's `click`, `type`, `pick`,
// `slide`): each returns null when done, or a short reason why the element took no input. Exceptions
// from the game's listeners are logged, as Unity's event system does, and do not stop the host.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class UiInput
    {
        /// <summary>
        /// A left click: the pointer moves to the element's screen centre (unless it is already on the element),
        /// and the first object from it upwards with a click handler gets OnPointerClick on every enabled
        /// handler (a Button presses, a Toggle flips, the game's own handlers run), as Unity's event system does.
        /// </summary>
        public static string Click(GameObject go)
        {
            if (!go || !go.activeInHierarchy) return "not active";
            if (!EventSystem.ReceivesRaycasts(go)) return "not interactable (hidden from the pointer)";
            GameObject target = null;
            for (var t = go.transform; t != null && target == null; t = t.parent)
                if (Handlers(t.gameObject).Length > 0) target = t.gameObject;
            if (target == null) return "not clickable";

            if (EventSystem.ScreenRect(go.transform as RectTransform) is Rect r && !r.Contains(Input.mousePosition))
                Input.SetMousePosition(new Vector3(r.center.x, r.center.y, 0f));
            Vector2 position = Input.mousePosition;
            var data = new PointerEventData(EventSystem.current)
            {
                position = position, pressPosition = position, button = PointerEventData.InputButton.Left,
                clickCount = 1, clickTime = Time.unscaledTime, pointerEnter = go, pointerPress = target,
            };
            var selectable = target.GetComponent<Selectable>();
            var blocked = selectable != null && selectable.isActiveAndEnabled && !selectable.IsInteractable();
            if (selectable != null && !blocked && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(target);
            foreach (var handler in Handlers(target)) Safely(() => handler.OnPointerClick(data));
            return blocked ? "not interactable" : null;
        }

        /// <summary>Typing into a TMP_InputField: the text replaced key by key (onValueChanged on each change), then Enter (onEndEdit, onSubmit).</summary>
        public static string Type(GameObject go, string text)
        {
            var field = Find<TMP_InputField>(go, out var why);
            if (field == null) return why;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(field.gameObject);
            text ??= "";
            if (text.Length == 0) Safely(() => field.text = "");
            for (int i = 1; i <= text.Length && (field.characterLimit == 0 || i <= field.characterLimit); i++)
            {
                var typed = text.Substring(0, i);
                Safely(() => field.text = typed);
            }
            Safely(() => field.onEndEdit.Invoke(field.text));
            Safely(() => field.onSubmit.Invoke(field.text));
            return null;
        }

        /// <summary>Choosing option `index` of a TMP_Dropdown (onValueChanged when it differs from the current one).</summary>
        public static string Pick(GameObject go, int index)
        {
            var dropdown = Find<TMP_Dropdown>(go, out var why);
            if (dropdown == null) return why;
            if (index < 0 || index >= dropdown.options.Count) return $"no option {index} (it has {dropdown.options.Count})";
            Safely(() => dropdown.value = index);
            return null;
        }

        /// <summary>Dragging a Slider to `value` (clamped; onValueChanged when it changes).</summary>
        public static string Slide(GameObject go, float value)
        {
            var slider = Find<Slider>(go, out var why);
            if (slider == null) return why;
            Safely(() => slider.value = value);
            return null;
        }

        static IPointerClickHandler[] Handlers(GameObject go) =>
            go.GetComponents<IPointerClickHandler>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray();

        static T Find<T>(GameObject go, out string why) where T : Selectable
        {
            why = null;
            var found = go ? go.GetComponent<T>() ?? go.GetComponentInParent<T>() : null;
            if (found == null) why = $"not a {typeof(T).Name}";
            else if (!found.isActiveAndEnabled) why = "not active";
            else if (!EventSystem.ReceivesRaycasts(found.gameObject)) why = "not interactable (hidden from the pointer)";
            else if (!found.IsInteractable()) why = "not interactable";
            return why == null ? found : null;
        }

        static void Safely(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
