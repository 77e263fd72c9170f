// Stand-in for UnityEngine.Camera: an orthographic camera looking along +z over the fixed-size Screen.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float _orthographicSize = 5f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindObjects(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabledFlag && c.go.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }

        public int pixelWidth { get { return Screen.width; } }

        public int pixelHeight { get { return Screen.height; } }

        /// <summary>World units per screen pixel.</summary>
        float UnitsPerPixel { get { return 2f * _orthographicSize / pixelHeight; } }

        /// <summary>Screen pixels (z = distance in front of the camera) to world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x - pixelWidth / 2f) * UnitsPerPixel,
                               cam.y + (position.y - pixelHeight / 2f) * UnitsPerPixel,
                               cam.z + position.z);
        }

        /// <summary>World to screen pixels (z = distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            return new Vector3((position.x - cam.x) / UnitsPerPixel + pixelWidth / 2f,
                               (position.y - cam.y) / UnitsPerPixel + pixelHeight / 2f,
                               position.z - cam.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, new Vector3(0f, 0f, 1f));
        }
    }
}
