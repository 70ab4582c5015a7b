/*
 * Builds one combined mesh from copies of the Instance mesh and shows it through this object's
 * MeshFilter. Awake appends nine copies, shifting each copy's triangle indices past the vertices
 * already stored, and rebuilds the combined mesh after each one. Transform moves one copy by
 * offsetting its block of vertices, and Update uploads the edited vertex array to the mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// implement Graphics.DrawMeshInstanced:
///   replace all instance by a large single mesh in batches.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class InstanceRenderer : MonoBehaviour
{
    /// <summary>
    /// Template mesh that is copied per slot. Its vertexCount fixes the stride Transform uses to
    /// find a copy.
    /// </summary>
    public Mesh Instance;
    public int DefaultSize;
    public int Count;
    private bool _dirty;

    /// <summary>
    /// CPU-side lists that gather every channel of every copy, each in the same order as the
    /// vertices.
    /// </summary>
    private class MeshData
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        public List<Vector4> tangents = new List<Vector4>();
        public List<int> triangles = new List<int>();
        public List<Vector2> uv = new List<Vector2>();
        public List<Vector2> uv1 = new List<Vector2>();
        public List<Color> colors = new List<Color>();
    }

    private MeshData _data;

    private class InstanceData
    {
        private List<IMeshInstance> _instances = new List<IMeshInstance>();
    }

    public InstanceRenderer()
    {
    }


    public interface IMeshInstance
    {
        InstanceRenderer Renderer { get; }
        int Index { get; set; }
        event Action OnDestory;
        event Action<int, Vector3> OnPositionChanged;
        event Action<int, Vector3> OnRotationChanged;
        event Action<int, Vector3> OnScaleChanged;
        event Action<int, Vector3> OnVerticesChanged;
    }

    private void UpdateAllData()
    {
        // Vertices are assigned before triangles because Unity rejects triangle indices beyond the
        // mesh's current vertex count.
        combinedMesh.vertices = _data.vertices.ToArray();
        combinedMesh.normals = _data.normals.ToArray();
        combinedMesh.tangents = _data.tangents.ToArray();
        combinedMesh.triangles = _data.triangles.ToArray();
        combinedMesh.uv = _data.uv.ToArray();
        combinedMesh.uv1 = _data.uv1.ToArray();
        combinedMesh.colors = _data.colors.ToArray();
        vertices = combinedMesh.vertices.ToArray();
        combinedMesh.RecalculateBounds();
    }

    private InstanceData _instanceData;

    private Mesh combinedMesh;

    /// <summary>
    /// Working copy of the combined vertices that Transform edits and UpdatePosition uploads.
    /// UpdateAllData refills it from the mesh.
    /// </summary>
    private Vector3[] vertices;

    private void UpdatePosition()
    {
        combinedMesh.vertices = vertices;
    }


    void Awake()
    {
        combinedMesh = new Mesh();
        _data = new MeshData();
        Count = 0;
        for (int i = 0; i < 9; i++)
        {
            AddMesh();
        }
        GetComponent<MeshFilter>().sharedMesh = combinedMesh;
    }

    private void AddMesh()
    {
        var triangles = new int[Instance.triangles.Length];
        Array.Copy(Instance.triangles, triangles, triangles.Length);
        for (int i = 0; i < triangles.Length; i++)
        {
            // With a 24-vertex Instance, the second copy's indices start at 24 and the third
            // copy's at 48. The offset comes from the vertex count before this copy's vertices are
            // added.
            triangles[i] += _data.vertices.Count;
        }

        _data.triangles.AddRange(triangles);
        // Vertices are appended only after the offset above was read from the old count. Swapping
        // these steps would shift every index one copy too far.
        _data.vertices.AddRange(Instance.vertices);
        _data.normals.AddRange(Instance.normals);
        _data.tangents.AddRange(Instance.tangents);
        _data.uv.AddRange(Instance.uv);
        _data.uv1.AddRange(Instance.uv1);
        _data.colors.AddRange(Instance.colors);



        _dirty = true;

        // Each AddMesh rebuilds the whole mesh from the lists, so the nine calls in Awake upload
        // nine times.
        UpdateAllData();
        Count++;
    }



    public void Transform(int instance, Vector3 offset)
    {
        // Copy n owns vertices from n*vertexCount up to, but not including, (n+1)*vertexCount;
        // copy 2 of a 24-vertex mesh covers 48 to 71. An index of Count or more reaches past the
        // list and throws.
        int start = instance * Instance.vertexCount;
        int end = start + Instance.vertexCount;

        for (int i = start; i < end; i++)
        {
            _data.vertices[i] += offset;
            // Both the list and the array are moved, so a later UpdateAllData keeps the offset
            // instead of undoing it.
            vertices[i] += offset;
        }

        _dirty = true;
    }

    void Update()
    {
        if (_dirty)
        {
            UpdatePosition();
            _dirty = false;
        }
        // _dirty is set back to true after every check, so the vertex upload runs again on the
        // next frame whether or not anything changed.
        _dirty = true;
    }


    public void Add(IMeshInstance instance)
    {
    }
}
