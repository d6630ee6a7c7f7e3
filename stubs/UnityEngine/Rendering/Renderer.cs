// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter, Mesh, TextMesh and ParticleSystem
// (Unity engine, not rebuilt): plain data, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        int instancesOf;   // instance id of the renderer whose own copies mats hold (an Instantiate'd copy shares them)

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { sharedMaterials = new[] { value }; } }
        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])(value ?? new Material[0]).Clone(); instancesOf = 0; } }

        // As Unity: the first use of material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { return materials.Length > 0 ? mats[0] : null; }
            set { mats = mats.Length > 1 ? (Material[])mats.Clone() : new Material[1]; mats[0] = value; instancesOf = GetInstanceID(); }
        }
        public Material[] materials
        {
            get
            {
                if (instancesOf != GetInstanceID())
                {
                    mats = (Material[])mats.Clone();
                    for (int i = 0; i < mats.Length; i++)
                        if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                    instancesOf = GetInstanceID();
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])(value ?? new Material[0]).Clone(); instancesOf = GetInstanceID(); }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Unity's vertices getter returns a fresh copy on each read; this stub hands back the
        /// stored array, so writing into its elements changes the mesh directly.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Bounds bounds { get; set; }

        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 lo = vertices[0], hi = vertices[0];
            foreach (var v in vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
            var b = new Bounds(); b.SetMinMax(lo, hi); bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                var f = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += f; n[triangles[i + 1]] += f; n[triangles[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unlike Unity, where reading mesh gives this filter its own copy of the shared mesh on
        /// first use, this getter returns the shared mesh itself, so edits through it reach every
        /// filter that shares it.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class ParticleSystem : Component, IEngineComponent
    {
        bool playing;
        public bool playOnAwake { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        /// <summary>
        /// An empty body in this stub: no particles exist here to remove, while Unity's Clear
        /// removes all live particles.
        /// </summary>
        public void Clear() { }
        void IEngineComponent.OnActive(bool active) { playing = active && playOnAwake; }
    }
}
