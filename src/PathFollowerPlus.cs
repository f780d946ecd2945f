/*
 * Moves the object along PathFollow at speed units per second and takes the path's rotation unless
 * _followPathOrientation is off. When PathTarget is set, the object is turned to face the point at
 * the same distance along that path. Both paths share distanceTravelled; when either path is
 * edited, the distance is re-projected to the nearest point on it, so the object keeps its place.
 */
using PathCreation;
using UnityEngine;

public class PathFollowerPlus : MonoBehaviour
{
  [SerializeField]
  private bool _followPathOrientation = true;
  [Range(0.0f, 1.0f)]
  [SerializeField]
  private float _testPosition = 0;

  public PathCreator PathFollow;
  public PathCreator PathTarget;

  public EndOfPathInstruction endOfPathInstruction;
  public float speed = 5;
  float distanceTravelled;
  private Vector3 _targetPosition = Vector3.zero;

  void Start()
  {
    distanceTravelled = 0;
    if (PathFollow != null)
    {
      PathFollow.pathUpdated += OnPathFollowChanged;
    }
    if (PathTarget != null)
    {
      PathTarget.pathUpdated += OnPathTargetChanged;
    }

  }

  void OnDestroy()
  {
    if (PathFollow != null)
    {
      PathFollow.pathUpdated -= OnPathFollowChanged;
    }
    if (PathTarget != null)
    {
      PathTarget.pathUpdated -= OnPathTargetChanged;
    }
  }

  void Update()
  {
    if (PathFollow != null)
    {
      if (Application.isPlaying)
      {
        // Distance only advances while playing; otherwise the object is just placed at its current
        // distance.
        distanceTravelled += speed * Time.deltaTime;
      }      
      transform.position = PathFollow.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
      if (_followPathOrientation) 
      {
        transform.rotation = PathFollow.path.GetRotationAtDistance(distanceTravelled, endOfPathInstruction);
      }
    }

    if (PathTarget != null)
    {
      _targetPosition = PathTarget.path.GetPointAtDistance(distanceTravelled, endOfPathInstruction);
      transform.LookAt(_targetPosition, Vector3.up);
    }
  }

  void OnPathFollowChanged()
  {
    distanceTravelled = PathFollow.path.GetClosestDistanceAlongPath(transform.position);
  }

  void OnPathTargetChanged()
  {
    distanceTravelled = PathTarget.path.GetClosestDistanceAlongPath(_targetPosition);
  }
}
