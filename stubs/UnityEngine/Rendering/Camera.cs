// Stand-in for UnityEngine.Camera, Ray and RaycastHit: a plain perspective camera (transform position and
// rotation, vertical field of view, viewport rect on the Screen) for screen <-> world conversions.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>Viewport rectangle, normalised to the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
        public float aspect => pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;

        /// <summary>The first enabled camera tagged "MainCamera", else null.</summary>
        public static Camera main
        {
            get
            {
                var cameras = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera"));
            }
        }

        float TanHalfFov => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // Camera-space point at depth z for a screen pixel.
        Vector3 ScreenToCamera(Vector3 p, float z)
        {
            var r = pixelRect;
            float nx = (p.x - r.x) / r.width * 2f - 1f, ny = (p.y - r.y) / r.height * 2f - 1f;
            return new Vector3(nx * TanHalfFov * aspect * z, ny * TanHalfFov * z, z);
        }

        /// <summary>A ray from the near plane through the pixel; the screen centre looks along transform.forward.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            var local = ScreenToCamera(pos, nearClipPlane);
            return new Ray(t.position + t.rotation * local, t.rotation * local);
        }

        /// <summary>Pixel coordinates of a world point; z is its distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var local = Quaternion.Inverse(t.rotation) * (position - t.position);
            var r = pixelRect;
            float z = local.z, th = TanHalfFov;
            float nx = local.x / (z * th * aspect), ny = local.y / (z * th);
            return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, z);
        }

    }

    public struct Ray
    {
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get; set; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
        public override string ToString() => $"Origin: {origin}, Dir: {direction}";
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }
}
