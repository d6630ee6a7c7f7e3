// Stand-in for UnityEngine.Camera and Gizmos (Unity engine, not rebuilt): cameras hold their settings, nothing is
// rendered, and gizmos draw nothing.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The first enabled camera of an active object tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
            }
        }

        /// <summary>The camera rendering right now: Unity sets it only inside render callbacks, and nothing renders here.</summary>
        public static Camera current { get { return null; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
