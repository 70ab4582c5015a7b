/*
 * Turns a building's 3D block array into a mesh that fits inside a given collider. Assigning
 * Building calls UpdateBuilding, which flattens the blocks into bytes and hands them to a native
 * mesh generator with ReceiveMesh as the callback. The renderer stays hidden until ReceiveMesh
 * builds two sub-meshes, recentres and uniformly scales the object, then raises FinishLoading.
 * ReceiveMesh reads the grid dimensions from _building again when the reply arrives.
 */
using UnityEngine;
using System;
using Voxel.Module.Building;
using Voxel.Module;
using Voxel.Math;
using MyDebuger;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BuildingDisplayer : Libs.YcBehaviour
{
    public Collider Bounds;
    MeshFilter filter;
    [System.Serializable]
    public class FinalBuilding
    {
        public int[] size;
        public int[] blocks;
    }

    public CubeGrid Grid;

    DllLoader.GraphicReceiver _callback;

    public event Action<BuildingDisplayer> FinishLoading;


    BuildingInfo _building;
    public BuildingInfo Building
    {
        get
        {
            return _building;
            
        }
        set
        {
            _building = value;
            UpdateBuilding();
        }
    }

    public void UpdateBuilding(bool updateCube = true)
    {
        try
        {
            var arr = _building.Data.Blocks;
            byte[] byteArr = new byte[arr.Length];
            // The byte count is the product of the three dimensions, so each block is copied as
            // one byte; a 10×4×6 array yields 240 bytes.
            Buffer.BlockCopy(arr, 0, byteArr, 0, 1 * arr.GetLength(0) * arr.GetLength(1) * arr.GetLength(2));
            GetComponent<MeshRenderer>().enabled = false;//防止因渲染自动生成材质球
            // The delegate is kept in a field as well as passed on, so this object still holds a
            // reference to it after the call returns.
            _callback = ReceiveMesh;
            Dll.Instance.GenerateCustomMesh(byteArr, arr.GetLength(0), arr.GetLength(1), arr.GetLength(2), _callback);
        }
        catch (Exception ex)
        {
            // Failures are logged rather than thrown, so a caller setting Building sees no
            // exception.
            Debuger.LogError(ex);
        }
    }

    protected override void Awake()
    {
        if (filter == null)
            filter = GetComponent<MeshFilter>();
    }


    /// <summary>
    /// Synchronized locks on this instance, so overlapping replies build the mesh one at a time.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private void ReceiveMesh(Vector2i xy, IntPtr data)
    {
        var arr = _building.Data.Blocks;
        // Vertices are shifted by half the grid size so the mesh is centred on the pivot; a 10×4×6
        // grid moves each vertex by (5, 2, 3).
        Vector3 center = new Vector3(arr.GetLength(0) / 2f, arr.GetLength(1) / 2f, arr.GetLength(2) / 2f);//独立的中心
        int verCount = Dll.Instance.GetVertexCount(data, 0); ;
        RawMeshData opaqueRaw = new RawMeshData(verCount);
        opaqueRaw.elementCount = Dll.Instance.PeekMesh(data, 0, opaqueRaw.Ptr);
        for (int i = 0; i < verCount; i++)
            opaqueRaw.vertices[i] -= center;


        // Slot 1 is read into its own buffer and passed to ToMesh together with slot 0 to fill the
        // same mesh.
        verCount = Dll.Instance.GetVertexCount(data, 1);
        RawMeshData flowRaw = new RawMeshData(verCount);
        flowRaw.elementCount = Dll.Instance.PeekMesh(data, 1, flowRaw.Ptr);
        for (int i = 0; i < verCount; i++)
            flowRaw.vertices[i] -= center;

        if (filter == null)
            filter = GetComponent<MeshFilter>();
        if (filter.mesh == null)
        {
            filter.mesh = new Mesh();
        }


        Mesh mesh = filter.mesh;



        RawMeshData.ToMesh(mesh, opaqueRaw, flowRaw);
        mesh.RecalculateBounds();

        // Scale is reset before measuring. The collider's world size is divided by its lossy
        // scale, and the smallest ratio over the three axes keeps proportions: a 2×2×2 box and a
        // 10×4×6 mesh give min(0.2, 0.5, 0.33) = 0.2.
        transform.localScale = Vector3.one;
        var boundsSize = Bounds.bounds.size;
        boundsSize.Scale(new Vector3(1 / Bounds.transform.lossyScale.x, 1 / Bounds.transform.lossyScale.y, 1 / Bounds.transform.lossyScale.z));
        var meshSize = mesh.bounds.size;
        float scalef = Mathf.Min(Mathf.Min(boundsSize.x / meshSize.x, boundsSize.y / meshSize.y), boundsSize.z / meshSize.z);
        transform.localScale = new Vector3(scalef, scalef, scalef);

        // The raw buffers are disposed only after ToMesh has used them.
        opaqueRaw.Dispose();
        flowRaw.Dispose();
        GetComponent<MeshRenderer>().enabled = true;
        if (FinishLoading != null)
            FinishLoading(this);
    }
}
