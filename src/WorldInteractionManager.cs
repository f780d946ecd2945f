/*
 * Handles world input each frame. Escape closes the Options or InfoPage state, or opens Options
 * inside a room when no Popup is set. A ray from the mouse through the main camera outlines the
 * hovered Outlinable and shows the hand cursor over ISimpleInteractableObject components; a left
 * click triggers them or reports the world hit point. Cursor state is static and shared by all
 * instances, and the ray is skipped while CarrotHelper reports the pointer over UI.
 */
using System.Collections.Generic;
using UnityEngine;
using VoiceChatRoom;

public class WorldInteractionManager : MonoBehaviour
{
    public enum CursorState
    {
        Normal,
        Over
    }

    /// <summary>
    /// Loaded from a Resources asset in Awake; while it is null, SetCursorState does nothing.
    /// </summary>
    private static Texture2D _cursorTextureHand;
    private static CursorState _currentCursorState = CursorState.Normal;

    private Character _character;
    private DynamicInformation_Holder _infoHolder;
    private EPOOutline.Outlinable _outline;
    private EPOOutline.Outlinable _activeOutline;

    /// <summary>
    /// Called with the hit point when a click lands on a collider that has no interactable
    /// component.
    /// </summary>
    public static System.Action<Vector3> OnMouseDownOverWorld = null;

    private void Awake()
    {
        // Initial setup        
        _cursorTextureHand = Resources.Load<Texture2D>("cursor_hand");        
    }

    /// <summary>
    /// The system cursor is only changed on a real state change, so repeated per-frame calls with
    /// the same state do nothing; the hand is drawn with its hotspot at pixel (11, 2).
    /// </summary>
    public static void SetCursorState(CursorState newState)
    {
        if(_cursorTextureHand == null)
        {
            return;
        }
        if(_currentCursorState != newState)
        {
            switch (newState)
            {
                case CursorState.Normal:
                    Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                    break;
                case CursorState.Over:
                    Cursor.SetCursor(_cursorTextureHand, new Vector2(11,2), CursorMode.Auto);
                    break;
                default:
                    break;
            }
            _currentCursorState = newState;
        }       
    }

    /// <summary>
    /// Reused every frame so that GetComponents can fill it without allocating a new list.
    /// </summary>
    List<ISimpleInteractableObject> temp_listOfSimpleInteractableObjects = new List<ISimpleInteractableObject>();

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes at most one page per press, checking Options before InfoPage.
            if (CALMENO.MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.Options))
            {
                CALMENO.MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.Options);                

            }
            else if(CALMENO.MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.InfoPage))
            {
                CALMENO.MultiStateMachine<VoiceChatStates>.UnSetState(VoiceChatStates.InfoPage);                
            }
            else
            {
                // Opening Options also needs the InsideRoom state and is blocked while a Popup is
                // set.
                var ignoreStates = new VoiceChatStates[1] { VoiceChatStates.Popup };
                if (CALMENO.MultiStateMachine<VoiceChatStates>.IsStateSet(VoiceChatStates.InsideRoom) && CALMENO.MultiStateMachine<VoiceChatStates>.IsAnyStateSet(ignoreStates) == false)
                {
                    CALMENO.MultiStateMachine<VoiceChatStates>.SetState(VoiceChatStates.Options);
                }
            }        
        }

        if (Camera.main != null && CarrotHelper.IsPointerOverUIObject() == false)
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                _outline = hit.collider.GetComponent<EPOOutline.Outlinable>();

                if (_outline != null)
                {
                    // Only an outline that is not already on gets switched: the previous one is
                    // turned off and this one becomes active, so hovering the same object changes
                    // nothing.
                    if (_outline.enabled == false)
                    {
                        _outline.enabled = true;
                        if (_activeOutline != null)
                        {
                            _activeOutline.enabled = false;
                        }
                        _activeOutline = _outline;
                    }
                }
                // Hovering a collider without an outline clears the active one.
                if (_outline == null && _activeOutline != null)
                {
                    _activeOutline.enabled = false;
                    _activeOutline = null;
                }

                temp_listOfSimpleInteractableObjects.Clear();
                hit.collider.GetComponents<ISimpleInteractableObject>(temp_listOfSimpleInteractableObjects);
                if (temp_listOfSimpleInteractableObjects.Count > 0)
                {
                    SetCursorState(CursorState.Over);
                }
                else
                {
                    SetCursorState(CursorState.Normal);
                }


                if (Input.GetMouseButtonDown(0))
                {
                    // Each interactable on the collider is triggered in order, and the cursor goes
                    // back to normal after the click.
                    for (int i = 0; i < temp_listOfSimpleInteractableObjects.Count; i++)
                    {
                        temp_listOfSimpleInteractableObjects[i].TriggerAction();
                        SetCursorState(CursorState.Normal);
                    }
                    if(temp_listOfSimpleInteractableObjects.Count == 0)
                    {
                        OnMouseDownOverWorld?.Invoke(hit.point);
                    }
                }
            }

            // A missed ray leaves hit at its default value with a distance of zero, which clears
            // the outline and the cursor.
            if (hit.distance == 0)
            {
                if (_activeOutline != null)
                {
                    _activeOutline.enabled = false;
                    _activeOutline = null;
                }
                SetCursorState(CursorState.Normal);

            }
        }
        else
        {
            // With no camera, or with the pointer over UI, the cursor is reset once; clearing the
            // list keeps this from repeating every frame.
            if (temp_listOfSimpleInteractableObjects.Count > 0)
            {
                temp_listOfSimpleInteractableObjects.Clear();
                SetCursorState(CursorState.Normal);
            }
        }

    }
}
