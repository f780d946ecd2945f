/*
 * Switches the cursor to its hover state while the pointer is over this UI element, and back to
 * normal when it leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using static WorldInteractionManager;

public class MouseOverElementUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        WorldInteractionManager.SetCursorState(CursorState.Over);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        WorldInteractionManager.SetCursorState(CursorState.Normal);
    }
}
