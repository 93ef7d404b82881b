// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera that maps screen pixels to world
// points; Camera.main is the first enabled camera tagged MainCamera. It renders nothing.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; }
        public float aspect => (float)pixelWidth / pixelHeight;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * unitsPerPixel, c.y + (p.y - pixelHeight / 2f) * unitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            float pixelsPerUnit = pixelHeight / (2f * orthographicSize);
            Vector3 c = transform.position;
            return new Vector3((w.x - c.x) * pixelsPerUnit + pixelWidth / 2f, (w.y - c.y) * pixelsPerUnit + pixelHeight / 2f, w.z - c.z);
        }
    }
}
