// Stand-in for Unity's mesh module (Mesh, CombineInstance, MeshFilter, Renderer family): CPU-side geometry with real CombineMeshes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
}

namespace UnityEngine
{
    /// <summary>Geometry held on the CPU. Array getters return copies and setters store copies (as in
    /// Unity), so a memberwise clone never shares state that is later changed.</summary>
    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector2[] _uv = new Vector2[0];
        private int[][] _subMeshes = { new int[0] };

        public Rendering.IndexFormat indexFormat { get; set; }
        public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set => _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])_normals.Clone(); set => _normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public int vertexCount => _vertices.Length;

        /// <summary>All submeshes' indices in order; setting makes a single submesh.</summary>
        public int[] triangles
        {
            get { var all = new List<int>(); foreach (var s in _subMeshes) all.AddRange(s); return all.ToArray(); }
            set => _subMeshes = new[] { (int[])(value ?? new int[0]).Clone() };
        }

        public int subMeshCount
        {
            get => _subMeshes.Length;
            set { var n = new int[value][]; for (int i = 0; i < value; i++) n[i] = i < _subMeshes.Length ? _subMeshes[i] : new int[0]; _subMeshes = n; }
        }

        internal Mesh Copy(string name) => new Mesh { name = name, indexFormat = indexFormat, _vertices = _vertices, _normals = _normals, _uv = _uv, _subMeshes = _subMeshes };

        /// <summary>Every instance brings all vertices of its mesh and the indices of its submesh; merged
        /// they form one submesh, otherwise one submesh each. Matrices move positions and normals.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            var verts = new List<Vector3>();
            var norms = new List<Vector3>();
            var uvs = new List<Vector2>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            bool anyNormals = false, anyUv = false;
            foreach (var ci in combine) if (ci.mesh != null) { anyNormals |= ci.mesh._normals.Length > 0; anyUv |= ci.mesh._uv.Length > 0; }
            for (int i = 0; i < combine.Length; i++)
            {
                var m = combine[i].mesh;
                if (m == null) { Debug.LogError($"Combine mesh instance {i} is null."); continue; }
                int offset = verts.Count;
                for (int v = 0; v < m._vertices.Length; v++)
                {
                    verts.Add(useMatrices ? combine[i].transform.MultiplyPoint3x4(m._vertices[v]) : m._vertices[v]);
                    if (anyNormals)
                    {
                        var n = v < m._normals.Length ? m._normals[v] : Vector3.zero;
                        norms.Add(useMatrices && v < m._normals.Length ? combine[i].transform.MultiplyVector(n).normalized : n);
                    }
                    if (anyUv) uvs.Add(v < m._uv.Length ? m._uv[v] : Vector2.zero);
                }
                var src = m._subMeshes[Math.Clamp(combine[i].subMeshIndex, 0, m._subMeshes.Length - 1)];
                var idx = new int[src.Length];
                for (int k = 0; k < src.Length; k++) idx[k] = src[k] + offset;
                if (mergeSubMeshes) merged.AddRange(idx); else subs.Add(idx);
            }
            _vertices = verts.ToArray();
            _normals = norms.ToArray();
            _uv = uvs.ToArray();
            _subMeshes = mergeSubMeshes ? new[] { merged.ToArray() } : subs.Count > 0 ? subs.ToArray() : new[] { new int[0] };
        }
    }

    /// <summary>GPU buffer; the code only names it in a `using static`, so it has no members here.</summary>
    public sealed class GraphicsBuffer
    {
        private GraphicsBuffer() { }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _sharedMesh;
        private Mesh _instance;
        private int _instanceOwner;

        public Mesh sharedMesh { get => _sharedMesh; set { _sharedMesh = value; _instance = null; } }

        /// <summary>The first read copies the shared mesh into one owned by this filter (as Unity does).</summary>
        public Mesh mesh
        {
            get
            {
                if (_instance != null && ReferenceEquals(_instance, _sharedMesh) && _instanceOwner == GetInstanceID()) return _instance;
                _sharedMesh = _instance = _sharedMesh == null ? new Mesh() : _sharedMesh.Copy(_sharedMesh.name + " Instance");
                _instanceOwner = GetInstanceID();
                return _instance;
            }
            set { sharedMesh = _instance = value; _instanceOwner = GetInstanceID(); }
        }
    }

    public class Renderer : Component
    {
        private Material[] _sharedMaterials = new Material[0];
        private int _instancedBy;

        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => (Material[])_sharedMaterials.Clone(); set { _sharedMaterials = (Material[])(value ?? new Material[0]).Clone(); _instancedBy = 0; } }

        /// <summary>The first read gives the renderer its own copies of its materials (as Unity does).</summary>
        public Material[] materials
        {
            get
            {
                if (_instancedBy != GetInstanceID())
                {
                    var copies = new Material[_sharedMaterials.Length];
                    for (int i = 0; i < copies.Length; i++)
                        if (_sharedMaterials[i] != null) copies[i] = new Material(_sharedMaterials[i]) { name = _sharedMaterials[i].name + " (Instance)" };
                    _sharedMaterials = copies;
                    _instancedBy = GetInstanceID();
                }
                return (Material[])_sharedMaterials.Clone();
            }
            set { sharedMaterials = value; _instancedBy = GetInstanceID(); }
        }

        public Material material
        {
            get { var m = materials; return m.Length > 0 ? m[0] : null; }
            set => materials = new[] { value };
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
    }
}
