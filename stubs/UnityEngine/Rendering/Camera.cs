// Stand-in for Unity's UnityEngine.Camera: holds its settings and projects for real (perspective from the camera's
// position and rotation, vertical field of view, aspect and the pixel size of the screen or target texture).
namespace UnityEngine {
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum RenderingPath { UsePlayerSettings = -1, DeferredShading = 3 }

    public class Camera : Behaviour {
        bool aspectSet;
        float aspectValue;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float depth;
        public RenderTexture targetTexture;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public bool hdr;

        // The first enabled camera, on an active object, tagged "MainCamera".
        public static Camera main {
            get {
                foreach (GameObject go in FrameLoop.SceneObjects()) {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    foreach (Component c in go.components) if (c is Camera cam && cam.enabled) return cam;
                }
                return null;
            }
        }

        // Width over height of the target (texture, or else the screen) until a script sets it.
        public float aspect {
            get { return aspectSet ? aspectValue : (float)pixelWidth / pixelHeight; }
            set { aspectValue = value; aspectSet = true; }
        }

        internal int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        internal int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Camera space: x right, y up, z the distance along the view direction (transform.forward).
        Vector3 ToCamera(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
        Vector3 FromCamera(Vector3 local) { return transform.position + transform.rotation * local; }
        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Viewport: (0,0) bottom left, (1,1) top right; z is the distance in world units in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position) {
            Vector3 c = ToCamera(position);
            float h = c.z * TanHalfFov, w = h * aspect;
            return new Vector3(0.5f + 0.5f * c.x / w, 0.5f + 0.5f * c.y / h, c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) {
            float h = position.z * TanHalfFov, w = h * aspect;
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * w, (position.y - 0.5f) * 2f * h, position.z));
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        // A ray from the near clip plane through the point, away from the camera.
        public Ray ViewportPointToRay(Vector3 position) {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, origin - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) {
            return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
        }
    }
}
