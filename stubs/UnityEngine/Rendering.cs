// Stand-in for Unity's rendering and physics types (Unity cannot run here). Nothing is drawn and
// nothing is simulated: cameras convert between screen and world, renderers give the bounds of
// their meshes, colliders answer raycasts, materials hold their properties.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        static int s_Width = 1024, s_Height = 768;
        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi = 160f;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
        /// <summary>
        /// The new size takes effect at once, and fullscreen is ignored; Unity applies a resolution
        /// change at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_Aspect = -1f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }
        /// <summary>
        /// Unity gives the camera that is currently rendering, and null outside rendering; this
        /// stub always gives main.
        /// </summary>
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return (int)(Screen.height * rect.height); } }
        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }

        /// <summary>
        /// Every camera is treated as orthographic, so a perspective projection is never used;
        /// Unity projects through the frustum for perspective cameras.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var local = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }
        /// <summary>
        /// The ray always points along the camera's forward, as for an orthographic camera; Unity's
        /// perspective rays spread out from the camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p) { p.z = nearClipPlane; return new Ray(ScreenToWorldPoint(p), transform.forward); }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name yields a new shader here; Unity returns null when no shader of that name
        /// exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        [SerializeField] Shader m_Shader;
        [SerializeField] internal Dictionary<string, object> m_Properties = new Dictionary<string, object>();
        public int renderQueue = 2000;

        public Material(Shader shader) { m_Shader = shader; }
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_Properties = new Dictionary<string, object>(source.m_Properties);
            renderQueue = source.renderQueue;
            name = source.name;
        }
        internal override Object CloneAsset() { return new Material(this); }

        // DESIGN.md's .mat: {"shader": name, "renderQueue": n, "properties": {"_Color": [r,g,b,a], "_MainTex": {"asset": path} or null, "_X": 1}}
        internal static Material FromJson(JObject j)
        {
            var m = new Material(Shader.Find((string)j["shader"] ?? "Standard"));
            m.renderQueue = (int?)j["renderQueue"] ?? 2000;
            foreach (var p in ((JObject)j["properties"] ?? new JObject()).Properties())
                m.m_Properties[p.Name] = p.Value.Type == JTokenType.Null ? null : p.Value is JArray ? Serialization.FromJson(p.Value, typeof(Color), null)
                    : p.Value is JObject ? Serialization.FromJson(p.Value, typeof(Texture), null) : (float)p.Value;
            return m;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// Only properties that were set or loaded count here; Unity asks the shader whether it
        /// declares the property.
        /// </summary>
        public bool HasProperty(string name) { return m_Properties.ContainsKey(name); }
        public Color GetColor(string name) { return m_Properties.TryGetValue(name, out var v) && v is Color c ? c : default(Color); }
        public void SetColor(string name, Color value) { m_Properties[name] = value; }
        public Texture GetTexture(string name) { return m_Properties.TryGetValue(name, out var v) ? v as Texture : null; }
        public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
        public float GetFloat(string name) { return m_Properties.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetFloat(string name, float value) { m_Properties[name] = value; }
        /// <summary>
        /// This does nothing and always reports success; Unity activates the pass for drawing.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        static Texture2D s_Black;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public static Texture2D blackTexture { get { return s_Black ?? (s_Black = new Texture2D(4, 4) { name = "black" }); } }

        // Reads the size from a PNG header; other bytes are refused.
        public bool LoadImage(byte[] data)
        {
            // Unity also decodes JPG and fills in the pixels; here only the stored size changes.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            m_Width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            m_Height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
        public void Apply() { }
    }

    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }

    public class Mesh : Object
    {
        [SerializeField] Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] int[] m_Triangles = new int[0];
        [SerializeField] Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        [SerializeField] Color[] m_Colors = new Color[0];
        [SerializeField] BoneWeight[] m_BoneWeights = new BoneWeight[0];
        [SerializeField] Matrix4x4[] m_Bindposes = new Matrix4x4[0];
        [SerializeField] Bounds m_Bounds;

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        /// <summary>
        /// Setting vertices recalculates the bounds here; Unity does so when triangles are assigned
        /// instead.
        /// </summary>
        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); RecalculateBounds(); } }
        public int[] triangles
        {
            get { return Copy(m_Triangles); }
            set
            {
                if (value != null && value.Any(i => i < 0 || i >= m_Vertices.Length))
                { Debug.LogError("Mesh.triangles is out of bounds of the vertices"); return; }
                m_Triangles = Copy(value);
            }
        }
        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_Uv2); } set { m_Uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            m_Bounds = b;
        }
        public void Clear() { m_Vertices = new Vector3[0]; m_Triangles = new int[0]; m_Uv = m_Uv2 = new Vector2[0]; m_Colors = new Color[0]; m_Bounds = new Bounds(); }

        internal static Mesh Quad(float w, float h)
        {
            var m = new Mesh { name = "Quad" };
            m.vertices = new[] { new Vector3(-w / 2, -h / 2), new Vector3(w / 2, -h / 2), new Vector3(-w / 2, h / 2), new Vector3(w / 2, h / 2) };
            m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
            m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            return m;
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;
        bool m_Owns;
        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owns = false; } }
        public Mesh mesh
        {
            get { if (m_Mesh != null && !m_Owns) { m_Mesh = Instantiate(m_Mesh); m_Owns = true; } return m_Mesh; }
            set { m_Mesh = value; m_Owns = true; }
        }
    }

    public class Renderer : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool m_Owns;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_Materials.FirstOrDefault(); } set { m_Materials = new[] { value }; m_Owns = false; } }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); m_Owns = false; } }
        public Material material
        {
            get { OwnMaterials(); return m_Materials.FirstOrDefault(); }
            set { m_Materials = new[] { value }; m_Owns = true; }
        }
        void OwnMaterials()
        {
            if (m_Owns) return;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            m_Owns = true;
        }

        internal virtual Mesh BoundsMesh { get { var f = GetComponent<MeshFilter>(); return f == null ? null : f.sharedMesh; } }

        // The world box around the mesh's box under the object's transform.
        public Bounds bounds
        {
            get
            {
                var mesh = BoundsMesh;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                return Transformed(mesh.bounds, transform.localToWorldMatrix);
            }
        }

        internal static Bounds Transformed(Bounds local, Matrix4x4 m)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        internal override Mesh BoundsMesh { get { return sharedMesh; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        /// <summary>
        /// Only BoxCollider overrides this, so other colliders never report a hit; Unity tests each
        /// collider's real shape.
        /// </summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default(RaycastHit); return false; }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }
        public override Bounds bounds { get { return Renderer.Transformed(new Bounds(m_Center, m_Size), transform.localToWorldMatrix); } }

        // Tests the ray against the box in the object's own space; a ray starting inside misses.
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            var inv = transform.worldToLocalMatrix;
            Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
            Vector3 min = m_Center - m_Size * 0.5f, max = m_Center + m_Size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            if (tmax < tmin || tmin < 0f || tmin > maxDistance) return false;
            // The normal is the reversed ray direction, not the normal of the face that was hit as
            // in Unity.
            hitInfo = new RaycastHit { collider = this, distance = tmin, point = ray.GetPoint(tmin), normal = -ray.direction };
            return true;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && c.Raycast(ray, out var hit, maxDistance)) hits.Add(hit);
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// This is always false, so a plain Collider2D is never hit; Unity tests the collider's
        /// shape.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point) { return false; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        // A zero direction tests the point; otherwise the ray is walked in small steps.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            var dir = direction.normalized;
            // The ray stops at 1000 and is sampled every 0.01, so farther hits are missed and a
            // hit may lie up to 0.01 past the edge; Unity computes the exact contact.
            float reach = direction == Vector2.zero ? 0f : Mathf.Min(distance, 1000f);
            for (float t = 0f; t <= reach; t += 0.01f)
            {
                var p = origin + dir * t;
                var hit = colliders.FirstOrDefault(c => c.OverlapPoint(p));
                if (hit != null) return new RaycastHit2D { collider = hit, point = p, distance = t };
            }
            return default(RaycastHit2D);
        }
    }
}
