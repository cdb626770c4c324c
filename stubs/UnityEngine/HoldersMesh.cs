// Stand-in for the Unity engine's Mesh, MeshFilter, Renderer and MeshRenderer (UnityEngine): they hold the geometry and materials set on them and draw nothing.
namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private int[] _triangles = new int[0];

        public Bounds bounds;

        // The arrays are handed out and taken as they are (not copied); null stands for empty.
        public Vector3[] vertices
        {
            get { return _vertices; }
            set { _vertices = value ?? new Vector3[0]; }
        }

        public Vector2[] uv
        {
            get { return _uv; }
            set { _uv = value ?? new Vector2[0]; }
        }

        public Vector3[] normals
        {
            get { return _normals; }
            set { _normals = value ?? new Vector3[0]; }
        }

        public Vector4[] tangents
        {
            get { return _tangents; }
            set { _tangents = value ?? new Vector4[0]; }
        }

        /// <summary>Three vertex indices per triangle.</summary>
        public int[] triangles
        {
            get { return _triangles; }
            set
            {
                int[] t = value ?? new int[0];
                foreach (int i in t)
                {
                    if (i < 0 || i >= _vertices.Length)
                    {
                        // Rejected, as the engine does, when an index points past the vertices.
                        Debug.LogError("Mesh.triangles: index " + i + " is out of the " + _vertices.Length + " vertices.");
                        return;
                    }
                }
                _triangles = t;
            }
        }

        public int vertexCount => _vertices.Length;

        public void Clear()
        {
            _vertices = new Vector3[0];
            _uv = new Vector2[0];
            _normals = new Vector3[0];
            _tangents = new Vector4[0];
            _triangles = new int[0];
            bounds = new Bounds();
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name,
                _vertices = (Vector3[])_vertices.Clone(),
                _uv = (Vector2[])_uv.Clone(),
                _normals = (Vector3[])_normals.Clone(),
                _tangents = (Vector4[])_tangents.Clone(),
                _triangles = (int[])_triangles.Clone(),
                bounds = bounds,
            };
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] internal Mesh _sharedMesh;
        internal Mesh _ownMesh;

        /// <summary>
        /// This filter's own mesh: on first read a shared mesh is copied (or an empty one made), so
        /// changes stay with this filter.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (_ownMesh is null || !ReferenceEquals(_ownMesh, _sharedMesh))
                {
                    _ownMesh = _sharedMesh is null ? new Mesh() : _sharedMesh.Copy();
                    _sharedMesh = _ownMesh;
                }
                return _ownMesh;
            }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool castShadows = true;
        [SerializeField] internal Material _sharedMaterial;
        internal Material _ownMaterial;

        /// <summary>
        /// This renderer's own material: on first read a shared material is copied, so changes stay
        /// with this renderer; a material set here is used as it is. A renderer without one gets
        /// a plain material.
        /// </summary>
        public Material material
        {
            get
            {
                if (_sharedMaterial is null)
                    _sharedMaterial = _ownMaterial = new Material(Shader.Find("Standard"));
                if (!ReferenceEquals(_ownMaterial, _sharedMaterial))
                    _sharedMaterial = _ownMaterial = new Material(_sharedMaterial);
                return _ownMaterial;
            }
            set { _sharedMaterial = _ownMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
