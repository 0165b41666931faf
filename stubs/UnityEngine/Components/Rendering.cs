// Stand-in for UnityEngine's Renderer, MeshRenderer, MeshFilter, LineRenderer and Graphics.Blit: holders, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        int m_InstancedFor;

        // Like Unity, reading material(s) gives this renderer its own copies first, so changes stay on it.
        // A renderer with no material gets a blank one, as a default material would be.
        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new[] { new Material() };
                if (m_InstancedFor != GetInstanceID())
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = (Material)m_Materials[i].CloneAsset();
                    m_InstancedFor = GetInstanceID();
                }
                return m_Materials;
            }
        }

        public Material material
        {
            get { return materials[0]; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        // World bounds of the mesh on this object's MeshFilter; a point at the object without one.
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                if (filter == null || filter.m_Mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds b = filter.m_Mesh.bounds;
                return Collider.WorldBox(transform, b.center, b.size);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] internal Mesh m_Mesh;

        public Mesh mesh
        {
            get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount { get { return m_Positions.Length; } set { System.Array.Resize(ref m_Positions, value); } }

        public void SetPositions(Vector3[] positions) { m_Positions = (Vector3[])positions.Clone(); }
    }

    public static class Graphics
    {
        // Render textures hold no pixels here, so there is nothing to copy.
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
