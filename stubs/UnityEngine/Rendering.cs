// Stand-in of the Unity engine: renderers, materials, shaders and meshes. They hold what is set on them; nothing draws.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
        private static readonly HashSet<string> s_Keywords = new HashSet<string>();

        // Every shader name is known: the stand-in makes one on first request and keeps it.
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                Shader s;
                // Unity's Shader.Find gives null for a name it cannot find. Here an unknown name
                // gets a new Shader, kept so the same name returns the same object.
                if (!s_Shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_Shaders[name] = s; }
                return s;
            }
        }

        public static void SetGlobalFloat(string propertyName, float value) { s_GlobalFloats[propertyName] = value; }
        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
    }

    public class Material : Object
    {
        private Dictionary<string, object> m_Props = new Dictionary<string, object>();
        private HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        internal Material Copy()
        {
            var m = new Material(shader);
            m.name = name;
            m.CopyPropertiesFromMaterial(this);
            return m;
        }

        public Shader shader { get; set; }

        public Color color { get { object v; return m_Props.TryGetValue("_Color", out v) ? (Color)v : Color.white; } set { SetColor("_Color", value); } }

        // A property exists once it has been set on the material.
        public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }

        public void SetColor(string propertyName, Color color) { m_Props[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { m_Props[propertyName] = value; }
        public float GetFloat(string propertyName) { object v; return m_Props.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
        public void SetTexture(string propertyName, Texture texture) { m_Props[propertyName] = texture; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Props[propertyName + "_Offset"] = offset; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }

        /// <summary>
        /// Always one pass here, whatever the shader; Unity counts the passes of the material's
        /// shader.
        /// </summary>
        public int passCount { get { return 1; } }
        /// <summary>
        /// Only checks that the pass is in range; Unity also activates that pass for the drawing
        /// calls that follow.
        /// </summary>
        public bool SetPass(int pass) { return pass >= 0 && pass < passCount; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Props = new Dictionary<string, object>(mat.m_Props);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Shared = new Material[0];
        [NonSerialized] private bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { m_Shared = new[] { value }; m_Instanced = false; }
        }

        // As in the engine, reading material(s) gives this renderer its own copies of the shared materials.
        public Material material
        {
            get { Instance(); return m_Shared.Length > 0 ? m_Shared[0] : null; }
            set { m_Shared = new[] { value }; m_Instanced = true; }
        }

        public Material[] materials
        {
            get { Instance(); return (Material[])m_Shared.Clone(); }
            set { m_Shared = value == null ? new Material[0] : (Material[])value.Clone(); m_Instanced = true; }
        }

        private void Instance()
        {
            if (m_Instanced) return;
            for (int i = 0; i < m_Shared.Length; i++)
                if (m_Shared[i] != null) m_Shared[i] = m_Shared[i].Copy();
            m_Instanced = true;
        }

        // The world box of the mesh on the same object (a point at the object when there is none).
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                MeshFilter mf = GetComponent<MeshFilter>();
                if (mf == null || mf.sharedMesh == null) return new Bounds(t.position, Vector3.zero);
                Bounds local = mf.sharedMesh.bounds;
                Matrix4x4 m = t.localToWorldMatrix;
                Vector3 c = local.center, e = local.extents;
                Bounds b = new Bounds(m.MultiplyPoint3x4(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class ParticleRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private int[] m_Triangles = new int[0];

        public Bounds bounds { get; set; }

        // Setting the vertices recomputes the bounds.
        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }

        private void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Joins the meshes into this one, each moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var verts = new List<Vector3>();
            var uvs = new List<Vector2>();
            var cols = new List<Color>();
            var tris = new List<int>();
            bool anyColors = false;
            foreach (CombineInstance ci in combine)
                if (ci.mesh != null && ci.mesh.m_Colors.Length > 0) anyColors = true;
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int start = verts.Count;
                for (int i = 0; i < m.m_Vertices.Length; i++)
                {
                    verts.Add(ci.transform.MultiplyPoint3x4(m.m_Vertices[i]));
                    uvs.Add(i < m.m_Uv.Length ? m.m_Uv[i] : Vector2.zero);
                    if (anyColors) cols.Add(i < m.m_Colors.Length ? m.m_Colors[i] : Color.white);
                }
                foreach (int t in m.m_Triangles) tris.Add(start + t);
            }
            m_Triangles = new int[0];
            vertices = verts.ToArray();
            m_Uv = uvs.ToArray();
            m_Colors = cols.ToArray();
            m_Triangles = tris.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Unlike Unity, where reading mesh gives this filter its own copy of the shared mesh, here
        /// it returns the shared mesh itself, so changes reach every filter that shares it.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public sealed class Graphics
    {
        /// <summary>
        /// Does nothing in this stub; Unity copies source into dest through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        /// <summary>
        /// Draws nothing here; Unity draws the mesh at once with the pass set by SetPass.
        /// </summary>
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Both gizmo calls draw nothing here; in Unity they draw in the Scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public sealed class GUILayoutOption
    {
        private GUILayoutOption() { }
    }

    public class GUILayout
    {
        /// <summary>
        /// The text is only recorded in EngineHost.GuiLabels; Unity draws a label on screen.
        /// </summary>
        public static void Label(string text, params GUILayoutOption[] options) { EngineHost.GuiLabels.Add(text); }
    }
}
