/*
 * Turns mouse input into character movement in two ways. Holding the button after a press over the
 * world steers the character toward the cursor every frame, and a quick click sends it to the
 * clicked point. A press is armed only when WorldInteractionManager reports it over the world.
 * Update then raycasts against the Clickable layer, drives Character, and raises events that
 * mirror each command.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Character))]
public class CharacterMouseMovement : MonoBehaviour
{
    [SerializeField]
    private bool EnableDirectionalMovement = true;

    private Character _character;
    private LayerMask _layerMaskWalkable;
    /// <summary>
    /// Time of the arming press, or -1 when idle; it separates a click, held under 0.25 s, from a
    /// hold.
    /// </summary>
    private float _mouseDownStartTime = -1.0f;
    private bool _movingInDirection;

    private bool _characterMouseMovementEnabled = true;

    /// <summary>
    /// Disabling clears any armed press, so a later release triggers no move.
    /// </summary>
    public bool CharacterMouseMovementEnabled
    {
        get => _characterMouseMovementEnabled;
        set
        {
            if (_characterMouseMovementEnabled == value)
            {
                return;
            }

            _characterMouseMovementEnabled = value;
            if (!value)
            {
                _movingInDirection = false;
                _mouseDownStartTime = -1.0f;
            }
        }
    }


    public Action<Vector3> MoveToTriggered;
    public Action<Vector3> MovingInDirection;
    public Action StopMovementTriggered;

    private void Awake()
    {
        _character = GetComponent<Character>();
        _layerMaskWalkable = LayerMask.GetMask(new[] {"Clickable"});
        // This is a static event subscription; OnDestroy removes it so the handler stops running
        // for a destroyed component.
        WorldInteractionManager.OnMouseDownOverWorld += OnMouseDownOverWorld;
    }

    private void OnDestroy()
    {
        WorldInteractionManager.OnMouseDownOverWorld -= OnMouseDownOverWorld;
    }

    private void OnMouseDownOverWorld(Vector3 worldHitPos)
    {
        if (!CharacterMouseMovementEnabled)
        {
            return;
        }

        _mouseDownStartTime = Time.time;
        _movingInDirection = true;
    }

    private void Update()
    {
        if (!CharacterMouseMovementEnabled)
        {
            return;
        }

        if (EnableDirectionalMovement && Input.GetMouseButton(0) && _movingInDirection)
        {
            RaycastHit hitInfo;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo,
                float.PositiveInfinity, _layerMaskWalkable))
            {
                // The direction is flattened to the ground plane. For example, a hit 3 units along
                // x and 4 along z gives magnitude 5 and direction (0.6, 0, 0.8).
                var directionalToClickPoint = hitInfo.point - _character.transform.position;
                directionalToClickPoint.y = 0.0f;

                var magnitude = directionalToClickPoint.magnitude;
                // Within 0.2 units of the cursor, the character stops instead of being given a
                // near-zero direction.
                if (magnitude > 0.2f)
                {
                    directionalToClickPoint /= magnitude;
                    _character.MoveInDirection(directionalToClickPoint, Character.CharacterState.Standing,
                        Character.CharacterFacingDirection.DontChange);

                    MovingInDirection?.Invoke(directionalToClickPoint);
                }
                else
                {
                    _character.StopMoving(Character.CharacterState.Standing,
                        Character.CharacterFacingDirection.DontChange);
                    StopMovementTriggered?.Invoke();
                }
            }
        }


        if (Input.GetMouseButtonUp(0) && _movingInDirection)
        {
            bool hasNavigated = false;
            RaycastHit hitInfo;
            // A release counts as a click when directional movement is off or the press lasted
            // under 0.25 s, the pointer is not over UI, and the ray hits the Clickable layer.
            if ((!EnableDirectionalMovement || Time.time - _mouseDownStartTime < 0.25f) &&
                !CarrotHelper.IsPointerOverUIObject() &&
                Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hitInfo,
                    float.PositiveInfinity, _layerMaskWalkable))
            {
                _character.MoveTo(hitInfo.point, Character.CharacterState.Standing,
                    Character.CharacterFacingDirection.DontChange, false);
                hasNavigated = true;
                MoveToTriggered?.Invoke(hitInfo.point);
            }

            // A release that did not navigate ends directional steering with an explicit stop.
            if (EnableDirectionalMovement && !hasNavigated)
            {
                _character.StopMoving(Character.CharacterState.Standing,
                    Character.CharacterFacingDirection.DontChange);
                StopMovementTriggered?.Invoke();
            }

            _mouseDownStartTime = -1.0f;
            _movingInDirection = false;
        }
    }
}
