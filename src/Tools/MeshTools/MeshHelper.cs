using UnityEngine;
using System.Collections.Generic;

namespace Tools.MeshTools
{
    /// <summary>
    /// Collects a mesh of any size: vertices with normals, their uv coordinates, and quads made of
    /// the last four vertices.
    /// </summary>
    public class MeshHelper
    {
        List<Vector3> _vertices = new List<Vector3>();
        List<Vector3> _normals = new List<Vector3>();
        List<Vector2> _uvs = new List<Vector2>();
        List<int> _triangles = new List<int>();

        public void AddVertex(Vector3 v, Vector3 normal)
        {
            _vertices.Add(v);
            _normals.Add(normal);
        }

        public void AddUVCoord(Vector2 uv)
        {
            _uvs.Add(uv);
        }

        /// <summary>
        /// The last four vertices a, b, c, d become the triangles a-b-c and a-c-d.
        /// </summary>
        public void AddLastVerticesAsQuad()
        {
            int a = _vertices.Count - 4;
            _triangles.Add(a);
            _triangles.Add(a + 1);
            _triangles.Add(a + 2);
            _triangles.Add(a);
            _triangles.Add(a + 2);
            _triangles.Add(a + 3);
        }
    }
}
