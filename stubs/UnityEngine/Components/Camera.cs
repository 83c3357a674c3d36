// Stand-in for UnityEngine.Camera (Unity engine): Camera.main is the enabled camera tagged MainCamera; screen and world points map through the camera's transform.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.TransformPoint(position); }
        public Vector3 WorldToScreenPoint(Vector3 position) { return transform.InverseTransformPoint(position); }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(ScreenToWorldPoint(position), transform.forward); }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = WorldToScreenPoint(position);
            return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        }

        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            rect = other.rect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }
    }
}
