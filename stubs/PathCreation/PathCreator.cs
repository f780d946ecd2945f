// Replacement for PathCreation (outside code): a PathCreator holds its path as points in its own space
// (what the editor's path tool saves); its path is the line through them, in world space as the
// creator's transform now places it, queried by distance along it.
using UnityEngine;

namespace PathCreation
{
    /// <summary>What a distance past either end means: wrap to the start, run back, or stay at the end.</summary>
    public enum EndOfPathInstruction { Loop, Reverse, Stop }

    public class PathCreator : MonoBehaviour
    {
        [SerializeField] Vector3[] _points;

        /// <summary>Raised when the path is edited in the editor.</summary>
        public event System.Action pathUpdated;

        public VertexPath path => new VertexPath(transform, _points);
    }

    public class VertexPath
    {
        readonly Vector3[] _points;
        readonly float[] _distances;

        internal VertexPath(Transform space, Vector3[] localPoints)
        {
            _points = new Vector3[localPoints.Length];
            _distances = new float[localPoints.Length];
            for (int i = 0; i < _points.Length; i++)
            {
                _points[i] = space.TransformPoint(localPoints[i]);
                if (i > 0) _distances[i] = _distances[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
            }
        }

        public float length => _distances[_distances.Length - 1];

        public Vector3 GetPointAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            int i = Segment(dst, endOfPathInstruction, out var t);
            return Vector3.Lerp(_points[i], _points[i + 1], t);
        }

        /// <summary>Forward along the path at that distance, up as world up.</summary>
        public Quaternion GetRotationAtDistance(float dst, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
        {
            int i = Segment(dst, endOfPathInstruction, out _);
            return Quaternion.LookRotation(_points[i + 1] - _points[i], Vector3.up);
        }

        /// <summary>The distance along the path of the path's point nearest to the given world point.</summary>
        public float GetClosestDistanceAlongPath(Vector3 worldPoint)
        {
            float best = float.MaxValue, distance = 0;
            for (int i = 0; i + 1 < _points.Length; i++)
            {
                var segment = _points[i + 1] - _points[i];
                var t = Mathf.Clamp01(Vector3.Dot(worldPoint - _points[i], segment) / segment.sqrMagnitude);
                var gap = (worldPoint - (_points[i] + segment * t)).sqrMagnitude;
                if (gap < best) { best = gap; distance = _distances[i] + t * segment.magnitude; }
            }
            return distance;
        }

        int Segment(float dst, EndOfPathInstruction end, out float t)
        {
            dst = end == EndOfPathInstruction.Loop ? Mathf.Repeat(dst, length)
                : end == EndOfPathInstruction.Reverse ? Mathf.PingPong(dst, length) : Mathf.Clamp(dst, 0, length);
            int i = 0;
            while (i < _points.Length - 2 && dst > _distances[i + 1]) i++;
            t = Mathf.InverseLerp(_distances[i], _distances[i + 1], dst);
            return i;
        }
    }
}
