/*
 * Builds one mesh from preallocated arrays of indices, vertices, uvs, normals and tangents, filled
 * in order through the cursors vi and ti. Vertices come either one at a time from AddVertex,
 * followed by AddLastVerticesAsQuad to index the last four, or in bulk from a source mesh through
 * AppendFromMesh, which shifts that mesh's indices by the vertices already written. CopyToMesh
 * then writes the arrays into a Unity Mesh. Array sizes are fixed in the constructor, so writing
 * past them throws, and unfilled slots stay zero yet are still copied.
 */
using UnityEngine;

namespace Tools.MeshTools
{
    public class MeshHelperArray
    {
        /// <summary>
        /// Next free vertex slot, which is also the number of vertices written so far.
        /// </summary>
        int vi;
        /// <summary>
        /// Next free slot in triangles.
        /// </summary>
        int ti;
        /// <summary>
        /// One index per entry, so a triangle uses three entries and a quad six of the numTriangles
        /// slots.
        /// </summary>
        int[] triangles;
        Vector3[] vertices;
        Vector2[] uvs;
        Vector3[] normals;
        Vector4[] tangents;

        /// <summary>
        /// Every array is sized once here; nothing grows later, so the caller must pass the full
        /// totals in advance.
        /// </summary>
        public MeshHelperArray(int numTriangles, int numVertices, bool hasNormals, bool hasTangents)
        {
            triangles = new int[numTriangles];
            vertices = new Vector3[numVertices];
            uvs = new Vector2[numVertices];
            // Without normals or tangents the array is empty, so AppendFromMesh and CopyToMesh skip
            // it; calling the AddVertex overloads that write normals or tangents then throws.
            normals = hasNormals ? new Vector3[numVertices] : new Vector3[0];
            tangents = hasTangents ? new Vector4[numVertices] : new Vector4[0];
        }

        /// <summary>
        /// Writes at vi and then advances it, so the order of calls gives each vertex its index.
        /// </summary>
        public void AddVertex(Vector3 v, Vector2 uv)
        {
            vertices[vi] = v;
            uvs[vi] = uv;
            ++vi;
        }

        public void AddVertex(Vector3 v, Vector2 uv, Vector3 n)
        {
            vertices[vi] = v;
            uvs[vi] = uv;
            normals[vi] = n;
            ++vi;
        }

        public void AddVertex(Vector3 v, Vector2 uv, Vector3 n, Vector4 t)
        {
            vertices[vi] = v;
            uvs[vi] = uv;
            normals[vi] = n;
            tangents[vi] = t;
            ++vi;
        }

        /// <summary>
        /// Shifts every source index by the vertex count so far: with 8 vertices already written,
        /// source index 0 becomes 8.
        /// </summary>
        public void AppendFromMesh(Mesh mesh, Quaternion rotate, Vector3 translate, Vector3 scale)
        {
            var startvi = vi;

            for(var i = 0; i < mesh.triangles.Length; ++i)
            {
                triangles[ti++] = startvi + mesh.triangles[i];
            }

            for(var i = 0; i < mesh.vertexCount; ++i)
            {
                // Rotates, then scales each component, then translates: (1,0,0) turned 90 degrees
                // about y gives (0,0,-1), scaled by (2,2,2) gives (0,0,-2), and moved by (0,1,0)
                // gives (0,1,-2).
                var vertex = rotate * mesh.vertices[i];
                vertex.Scale(scale); // multiply component wise with scale
                vertex += translate;

                vertices[vi + i] = vertex;
            }

            // Tangents, normals and uvs are copied only when the source has one per vertex (and
            // this helper keeps them); otherwise those slots keep whatever was there before.
            var storeTangents = tangents.Length == vertices.Length && mesh.vertices.Length == mesh.tangents.Length;

            if (storeTangents)
            {
                for(var i = 0; i < mesh.vertexCount; ++i)
                {
                    tangents[vi + i] = mesh.tangents[i];
                }
            }

            var storeNormals = normals.Length == vertices.Length && mesh.vertices.Length == mesh.normals.Length;

            if (storeNormals)
            {
                for(var i = 0; i < mesh.vertexCount; ++i)
                {
                    // Normals are only rotated; translation does not apply to directions.
                    var normal = rotate * mesh.normals[i];
                    normals[vi + i] = normal;
                }
            }

            var storeUv = mesh.vertices.Length == mesh.uv.Length;

            if( storeUv)
            {
                for(var i = 0; i<mesh.vertexCount; ++i)
                {
                    uvs[vi + i] = mesh.uv[i];
                }
            }

            // vi advances only after every loop, because each loop writes at vi + i.
            vi += mesh.vertexCount;
        }

        /// <summary>
        /// Quarter turns about the y axis, leaving y unchanged: with rotate 1, (1,0,0) becomes
        /// (0,0,-1). A negative rotate gives a negative remainder, which matches no case and
        /// returns v as it is.
        /// </summary>
        Vector3 Rotate(Vector3 v, int rotate)
        {
            Vector3 res = v;

            switch(rotate % 4)
            {
                case 0:
                    break;

                case 1:
                    res.x = v.z;
                    res.z = -v.x;
                    break;

                case 2:
                    res.x = -v.x;
                    res.z = -v.z;
                    break;

                case 3:
                    res.x = -v.z;
                    res.z = v.x;
                    break;
            }

            return res;
        }

        /// <summary>
        /// Works like the quaternion overload, but with quarter turns and no scaling; normals get
        /// the same turn as positions.
        /// </summary>
        public void AppendFromMesh(Mesh mesh, int rotate, Vector3 translate)
        {
            var startvi = vi;

            for(var i = 0; i < mesh.triangles.Length; ++i)
            {
                triangles[ti++] = startvi + mesh.triangles[i];
            }

            for(var i = 0; i < mesh.vertexCount; ++i)
            {
                vertices[vi + i] = Rotate(mesh.vertices[i], rotate) + translate;
            }

            var storeTangents = tangents.Length == vertices.Length && mesh.vertices.Length == mesh.tangents.Length;

            if (storeTangents)
            {
                for(var i = 0; i < mesh.vertexCount; ++i)
                {
                    tangents[vi + i] = mesh.tangents[i];
                }
            }

            var storeNormals = normals.Length == vertices.Length && mesh.vertices.Length == mesh.normals.Length;

            if (storeNormals)
            {
                for(var i = 0; i < mesh.vertexCount; ++i)
                {
                    normals[vi + i] = Rotate(mesh.normals[i], rotate);
                }
            }

            var storeUv = mesh.vertices.Length == mesh.uv.Length;

            if( storeUv)
            {
                for(var i = 0; i<mesh.vertexCount; ++i)
                {
                    uvs[vi + i] = mesh.uv[i];
                }
            }

            vi += mesh.vertexCount;
        }

        /// <summary>
        /// Indexes the last four vertices added as two triangles, (0,2,1) and (0,3,2), relative to
        /// vi - 4. It needs at least four vertices written before it.
        /// </summary>
        public void AddLastVerticesAsQuad()
        {
            var len = 4; // quad
            var offset = vi -len;

            triangles[ti++] = offset;
            triangles[ti++] = offset + 2;
            triangles[ti++] = offset + 1;

            triangles[ti++] = offset;
            triangles[ti++] = offset + 3;
            triangles[ti++] = offset + 2;
        }

        /// <summary>
        /// Clear runs first and triangles are set last, so the new indices are only checked against
        /// the new vertex array.
        /// </summary>
        public void CopyToMesh(Mesh mesh)
        {
            mesh.Clear();

            mesh.vertices = vertices;

            // uvs is always sized to numVertices, so this check always passes; the normal and
            // tangent checks skip arrays that were left empty.
            if (vertices.Length == uvs.Length)
            {
                mesh.uv = uvs;
            }
            if (vertices.Length == normals.Length)
            {
                mesh.normals = normals;
            }
            if (vertices.Length == tangents.Length)
            {
                mesh.tangents = tangents;
            }

            mesh.triangles = triangles;
        }
    }
}
