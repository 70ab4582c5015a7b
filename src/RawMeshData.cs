/*
 * The five arrays are allocated once and pinned, and Ptr carries their fixed addresses so native
 * code can write into them directly. The arrays must therefore stay the same objects until
 * Dispose. Each ToMesh copies only the first vertexCount and elementCount entries, clamped to the
 * array lengths, into fresh arrays, so the buffers can be refilled while the mesh keeps its copy.
 * Dispose unpins the arrays and blanks Ptr.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Voxel.World;

/// <summary>
/// Pinned buffers that PeekMesh fills (through Ptr) and that ToMesh copies into a Mesh. The counts
/// start at the capacity (quads: 6 indices per 4 vertices) and are set by callers that know them;
/// ToMesh uses the counts, never more than the buffers hold.
/// </summary>
public class RawMeshData : IDisposable
{
    public Vector3[] vertices;
    public Vector3[] normals;
    public Vector2[] uv;
    public Color32[] colors;
    public int[] indices;

    public int vertexCount;
    public int elementCount;

    public MeshPtr Ptr;

    private GCHandle[] _handles;

    public RawMeshData(int vertexCapacity)
    {
        // A negative capacity gives empty buffers rather than an exception.
        int capacity = Math.Max(0, vertexCapacity);
        vertices = new Vector3[capacity];
        normals = new Vector3[capacity];
        uv = new Vector2[capacity];
        colors = new Color32[capacity];
        // Each full group of four vertices gets six indices and each leftover vertex gets three.
        // Capacity 10 gives 2 × 6 + 2 × 3 = 18.
        indices = new int[capacity / 4 * 6 + capacity % 4 * 3];
        vertexCount = capacity;
        elementCount = indices.Length;
        _handles = new[]
        {
            GCHandle.Alloc(vertices, GCHandleType.Pinned), GCHandle.Alloc(normals, GCHandleType.Pinned),
            GCHandle.Alloc(uv, GCHandleType.Pinned), GCHandle.Alloc(colors, GCHandleType.Pinned),
            GCHandle.Alloc(indices, GCHandleType.Pinned)
        };
        Ptr = new MeshPtr
        {
            vertices = _handles[0].AddrOfPinnedObject(),
            normals = _handles[1].AddrOfPinnedObject(),
            uv = _handles[2].AddrOfPinnedObject(),
            colors = _handles[3].AddrOfPinnedObject(),
            indices = _handles[4].AddrOfPinnedObject()
        };
    }

    private int Vertices
    {
        // Clamping stops a count set by a caller from reading past the buffer or going negative.
        get { return Mathf.Clamp(vertexCount, 0, vertices.Length); }
    }

    private int Elements
    {
        get { return Mathf.Clamp(elementCount, 0, indices.Length); }
    }

    private static T[] Take<T>(T[] source, int count)
    {
        var result = new T[count];
        Array.Copy(source, result, count);
        return result;
    }

    /// <summary>
    /// Replaces the mesh's contents with these buffers as one submesh.
    /// </summary>
    public void ToMesh(Mesh mesh)
    {
        int n = Vertices;
        mesh.Clear();
        mesh.vertices = Take(vertices, n);
        mesh.normals = Take(normals, n);
        mesh.uv = Take(uv, n);
        mesh.colors32 = Take(colors, n);
        mesh.triangles = Take(indices, Elements);
    }

    /// <summary>
    /// Replaces the mesh's contents with two submeshes: 0 from solid, 1 from liquid.
    /// </summary>
    public static void ToMesh(Mesh mesh, RawMeshData solid, RawMeshData liquid)
    {
        int ns = solid.Vertices, nl = liquid.Vertices;
        var v = new Vector3[ns + nl];
        var n = new Vector3[ns + nl];
        var t = new Vector2[ns + nl];
        var c = new Color32[ns + nl];
        Array.Copy(solid.vertices, v, ns);
        Array.Copy(liquid.vertices, 0, v, ns, nl);
        Array.Copy(solid.normals, n, ns);
        Array.Copy(liquid.normals, 0, n, ns, nl);
        Array.Copy(solid.uv, t, ns);
        Array.Copy(liquid.uv, 0, t, ns, nl);
        Array.Copy(solid.colors, c, ns);
        Array.Copy(liquid.colors, 0, c, ns, nl);
        var liquidIndices = Take(liquid.indices, liquid.Elements);
        // Liquid indices refer to their own buffer, so they are shifted past the solid vertices.
        // With 8 solid vertices, liquid index 0 becomes 8.
        for (int i = 0; i < liquidIndices.Length; i++) liquidIndices[i] += ns;
        mesh.Clear();
        mesh.vertices = v;
        mesh.normals = n;
        mesh.uv = t;
        mesh.colors32 = c;
        mesh.subMeshCount = 2;
        mesh.SetTriangles(Take(solid.indices, solid.Elements), 0);
        mesh.SetTriangles(liquidIndices, 1);
    }

    ~RawMeshData()
    {
        Dispose();
    }

    public void Dispose()
    {
        // A second call returns here, so each handle is freed only once.
        if (_handles == null) return;
        // Once the handles are freed, the finalizer has nothing left to do.
        GC.SuppressFinalize(this);
        foreach (var handle in _handles) handle.Free();
        _handles = null;
        // A zeroed Ptr keeps no addresses of arrays that are no longer pinned.
        Ptr = new MeshPtr();
    }
}
