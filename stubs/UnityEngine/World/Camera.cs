// Stand-in for Unity's UnityEngine.Camera (CoreModule): no rendering; a perspective view from its transform for rays and screen points.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> enabledCameras = new List<Camera>();

        public float fieldOfView = 60f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);

        // First enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                enabledCameras.RemoveAll(c => c == null);
                foreach (Camera camera in enabledCameras)
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return enabledCameras.Count > 0 ? enabledCameras[0] : null;
            }
        }

        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        protected internal override void OnEngineEnable()
        {
            if (!enabledCameras.Contains(this))
            {
                enabledCameras.Add(this);
            }
        }

        protected internal override void OnEngineDisable()
        {
            enabledCameras.Remove(this);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        // Ray from the camera position through the viewport point (0..1 across the view).
        public Ray ViewportPointToRay(Vector3 pos)
        {
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * pos.x - 1f) * tanHalf * aspect, (2f * pos.y - 1f) * tanHalf, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanHalf = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            if (Mathf.Abs(local.z) < 1e-6f)
            {
                return new Vector3(0.5f, 0.5f, local.z);
            }
            return new Vector3(
                (local.x / (local.z * tanHalf * aspect) + 1f) * 0.5f,
                (local.y / (local.z * tanHalf) + 1f) * 0.5f,
                local.z);
        }

        // Pixel position of a world point (z = depth in front of the camera); used by the host to tap world objects.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }
}
