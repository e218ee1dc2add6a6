// Stand-in for the engine's UnityEngine.Camera: projection settings kept, with the real math between world, screen and viewport points; after LateUpdate each enabled camera calls OnWillRenderObject beside the renderers in its view; nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }

        float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public int cullingMask { get; set; } = -1;
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public MonoOrStereoscopicEye stereoActiveEye { get { return MonoOrStereoscopicEye.Mono; } }

        // Width over height of the pixel rectangle unless set.
        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / Math.Max(1, pixelHeight); }
            set { m_Aspect = value; }
        }

        public int pixelWidth { get { return (int)((targetTexture != null ? targetTexture.width : Screen.width) * rect.width); } }
        public int pixelHeight { get { return (int)((targetTexture != null ? targetTexture.height : Screen.height) * rect.height); } }

        // The enabled camera tagged MainCamera.
        public static Camera main { get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); } }

        static Camera s_Current;

        // The camera that is drawing, while the frame loop renders.
        public static Camera current { get { return s_Current; } }

        // Each enabled camera renders after LateUpdate: the behaviours beside every visible renderer in its view and its culling mask
        // get OnWillRenderObject with that camera as current. Nothing is drawn.
        internal static void RenderAll()
        {
            foreach (Camera camera in allCameras)
            {
                s_Current = camera;
                foreach (Renderer renderer in FindObjectsOfType<Renderer>().Where(r => r.isVisible && (camera.cullingMask & (1 << r.gameObject.layer)) != 0 && camera.InView(r.bounds.center)))
                    foreach (MonoBehaviour mb in renderer.GetComponents<MonoBehaviour>())
                        if (mb.isActiveAndEnabled) MessageDispatch.Call(mb, "OnWillRenderObject", null);
            }
            s_Current = null;
        }

        bool InView(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return v.z >= nearClipPlane && v.z <= farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        public static Camera[] allCameras { get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).ToArray(); } }

        // Half the view's size at one unit in front of the camera (or the orthographic half size).
        Vector2 HalfExtentsAt(float depth)
        {
            float halfHeight = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        Vector3 ToCameraSpace(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        Vector3 FromCameraSpace(Vector3 local) { return transform.position + transform.rotation * local; }

        // Viewport points run from (0,0) at the bottom left to (1,1) at the top right; z is the distance in front.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            Vector2 half = HalfExtentsAt(local.z);
            return new Vector3(local.x / half.x * 0.5f + 0.5f, local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtentsAt(position.z);
            return FromCameraSpace(new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z));
        }

        Vector3 ScreenToViewport(Vector3 p)
        {
            return new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth + rect.x * Screen.width, v.y * pixelHeight + rect.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewport(position)); }

        // The ray starts on the near plane and runs away from the camera through the point.
        public Ray ViewportPointToRay(Vector3 pos)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }

        public Ray ScreenPointToRay(Vector3 pos) { return ViewportPointToRay(ScreenToViewport(pos)); }

        // Corners of the viewport rectangle at the given distance, in the camera's own space:
        // bottom left, top left, top right, bottom right.
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            Vector2 half = HalfExtentsAt(z);
            float x0 = (viewport.x - 0.5f) * 2f * half.x, x1 = (viewport.x + viewport.width - 0.5f) * 2f * half.x;
            float y0 = (viewport.y - 0.5f) * 2f * half.y, y1 = (viewport.y + viewport.height - 0.5f) * 2f * half.y;
            outCorners[0] = new Vector3(x0, y0, z);
            outCorners[1] = new Vector3(x0, y1, z);
            outCorners[2] = new Vector3(x1, y1, z);
            outCorners[3] = new Vector3(x1, y0, z);
        }
    }
}
