/*
 * Moves the character through its NavMeshAgent in three modes: toward a fixed destination,
 * continuously in one direction, or along a DOTween that bypasses the agent. Update keeps the
 * directional destination one direction vector ahead and raises OnWalkStateChanged when agent
 * velocity crosses a small threshold. The agent-based methods first call
 * SwitchToNavMeshBasedMovement, which ends any tween and re-syncs the agent to the transform.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
public class CharacterNavigation : MonoBehaviour
{
    [SerializeField] private float MinMovementSpeed = 2.0f;
    [SerializeField] private float MaxMovementSpeed = 2.0f;
    [SerializeField] private float DepthMovementSpeedFactor = 1.6f;

    private NavMeshAgent _navMeshAgent;
    private bool _currentlyWalking;

    private Tween _movementOffsetTween;

    private bool _walkingInDirection;
    private Vector3 _walkDirection;

    public Action<bool> OnWalkStateChanged;

    private void Awake()
    {
        _navMeshAgent = GetComponent<NavMeshAgent>();
        // The agent neither rotates the transform nor repaths automatically, and its speed starts
        // at the maximum.
        _navMeshAgent.updateRotation = false;
        _navMeshAgent.autoRepath = false;
        _navMeshAgent.speed = MaxMovementSpeed;
    }

    private void Update()
    {
        if (_walkingInDirection)
        {
            // The destination is reset every frame, so it moves with the character and is never
            // reached while directional walking lasts.
            _navMeshAgent.destination = transform.position + _walkDirection;
        }
        
        var isWalking = IsWalking;
        if (_currentlyWalking != isWalking)
        {
            _currentlyWalking = isWalking;
            OnWalkStateChanged?.Invoke(isWalking);
        }
    }

    private void SwitchToNavMeshBasedMovement()
    {
        if (_movementOffsetTween != null)
        {
            _movementOffsetTween.Kill();
            _movementOffsetTween = null;
            // The agent takes over from where the tween left the transform.
            _navMeshAgent.Warp(transform.position);
        }

        _navMeshAgent.updatePosition = true;
    }

    /// <summary>
    /// True when squared speed exceeds 0.001, which is about 0.032 units per second.
    /// </summary>
    public bool IsWalking => _navMeshAgent.velocity.sqrMagnitude > 0.001f;

    public Vector3 CurrentVelocity => _navMeshAgent.velocity;

    public void WalkInDirection(Vector3 direction)
    {
        SwitchToNavMeshBasedMovement();
        _walkingInDirection = true;
        _walkDirection = direction;
    }

    public void StopMoving()
    {
        _walkingInDirection = false;
        _navMeshAgent.destination = transform.position;
    }

    public void WalkToPosition(Vector3 newPosition)
    {
        // Speed scales with the horizontal direction, and the sign does not matter because of Abs.
        // With both speeds at 2 and a factor of 1.6, moving straight along z gives 3.2, along x
        // gives 2, and diagonally about 3.68. The final speed is random between the scaled minimum
        // and maximum. WalkInDirection and WarpToPosition keep whatever speed was set last.
        Vector3 directionToTarget = (transform.position - newPosition).normalized;
        float currMinMovementSpeed = MinMovementSpeed * Mathf.Abs(directionToTarget.x) +
                                     MinMovementSpeed * Mathf.Abs(directionToTarget.z) * DepthMovementSpeedFactor;
        float currMaxMovementSpeed = MaxMovementSpeed * Mathf.Abs(directionToTarget.x) +
                                     MaxMovementSpeed * Mathf.Abs(directionToTarget.z) * DepthMovementSpeedFactor;

        SwitchToNavMeshBasedMovement();
        _walkingInDirection = false;
        _navMeshAgent.SetDestination(newPosition);
        _navMeshAgent.speed = UnityEngine.Random.Range(currMinMovementSpeed, currMaxMovementSpeed);
    }

    public void WarpToPosition(Vector3 newPosition)
    {
        SwitchToNavMeshBasedMovement();

        _walkingInDirection = false;
        _navMeshAgent.Warp(newPosition);
    }

    public void TweenToPosition(Vector3 newPosition, float speed)
    {
        if (_movementOffsetTween != null)
        {
            _movementOffsetTween.Kill();
        }

        // The agent stops driving the transform while DOMove moves it. The duration is distance
        // divided by speed; for example, 6 units at speed 3 takes 2 seconds.
        _navMeshAgent.updatePosition = false;
        _walkingInDirection = false;
        var timeForMoving = Vector3.Distance(newPosition, transform.position) / speed;
        _movementOffsetTween = transform.DOMove(newPosition, timeForMoving);
    }
}
