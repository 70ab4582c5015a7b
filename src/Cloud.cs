/*
 * Asks the native "mc" library to build a cloud mesh for this object's grid position and copies
 * the result into the MeshFilter when the native callback arrives. Start pins the callback
 * delegate with a GC handle and clears _finshed; ReceiveMesh frees the handle and sets _finshed
 * again. OnDestroy also sets _finshed, so a callback that arrives later only frees the handle.
 * Generation runs only while Enable is set and the quality level is at most 2.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Voxel;
using Voxel.Math;

public class Cloud : MonoBehaviour
{
    public static float Threshold = 0.98f;
    public static bool Enable = true;
    public CloudManager Manager;
    public bool Ready;
    public Vector2i Pos;
    private DllLoader.GraphicReceiver _callback;
    private GCHandle _gcHandle;

    [DllImport("mc", EntryPoint = "GenerateCloud")]
    private static extern void GenerateCloud(Vector2i position, int size, float freq, float t, DllLoader.GraphicReceiver callback);

    private void Start()
    {
        if (Enable && RenderManager.QualityLevel <= 2)
        {
            _callback = ReceiveMesh;
            // The handle keeps the delegate alive while native code may still call it. It
            // is released in ReceiveMesh.
            _gcHandle = GCHandle.Alloc(_callback, GCHandleType.Normal);
            // Cleared before the native call, so a callback that arrives during GenerateCloud
            // still builds the mesh.
            _finshed = false;
            GenerateCloud(Pos, Manager.Size, Manager.Freq, Manager.Threshold, _callback);
        }
    }

    private bool _finshed = true;

    /// <summary>
    /// The native vertex count sizes the RawMeshData buffer. The finally block runs even if the
    /// MeshFilter is missing or the copy throws, so the buffer and the handle are released and the
    /// cloud is marked finished.
    /// </summary>
    private void ReceiveMesh(Vector2i xy, IntPtr data)
    {
        if (_finshed)
        {
            _gcHandle.Free();
            return;
        }
        int length = Dll.Instance.GetVertexCount(data, 0);
        RawMeshData meshData = new RawMeshData(length);
        try
        {
            var meshF = GetComponent<MeshFilter>();
            if (meshF != null)
            {
                Mesh mesh = meshF.mesh;

                Dll.Instance.PeekMesh(data, 0, meshData.Ptr);
                meshData.ToMesh(mesh);
                mesh.RecalculateBounds();
            }
        }
        finally
        {
            meshData.Dispose();
            _gcHandle.Free();
            _finshed = true;
        }
    }

    private void OnDestroy()
    {
        // Reading MeshFilter.mesh gives this object its own mesh instance, which is destroyed
        // here.
        Destroy(GetComponent<MeshFilter>().mesh);
        _finshed = true;
    }
}
