/*
 * Previews where a building will go. Blocks holds its voxel layout, and UpdateBuilding sends a
 * flattened copy to native code, which returns a mesh through ReceiveMesh. UpdatePosition drops
 * the preview onto the top block of its chunk column and computes its rotated bounds. It then
 * colors the preview by whether the building manager accepts those bounds, with the CanBuild
 * setter keeping the material color in step.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Voxel;
using Voxel.Math;
using Voxel.World;
using UnityEngine;
using Debuger = MyDebuger.Debuger;

public class MapBuildingDisplayer : YcBehaviour
{
    [MonoBean] private UnityWorld _world;
    [MonoBean] private BuildingManager _buildingManager;
    public BoxCollider Collider;
    public byte[,,] Blocks;
    public Color RightColor, WrongColor;
    public Transform Center;
    private bool _canBuild;

    public bool CanBuild
    {
        get { return _canBuild; }
        set
        {
            _canBuild = value;
            GetComponent<MeshRenderer>().material.color = value ? RightColor : WrongColor;
        }
    }

    public int Rotation = 0;
    private String _building;
    public Vector3 Position;
    private Transform _transform;
    private DllLoader.GraphicReceiver _callback;

    public void Start()
    {
        CanBuild = false;
        Collider = GetComponent<BoxCollider>();
    }

    public Bounds Bounds;
    public void UpdatePosition(bool align)
    {
        if (Blocks == null)
        {
            return;
        }
        Vector3i size = new Vector3i(Blocks.GetLength(0), Blocks.GetLength(1), Blocks.GetLength(2));

        // Turning the size vector by the same angle gives the footprint; absolute values undo the
        // negative axes, and rounding drops the turn's float error (4.999999 for 5).
        Vector3 cube = Quaternion.Euler(0, Rotation, 0) * size;
        cube = new Vector3(Mathf.Round(Mathf.Abs(cube.x)), Mathf.Round(Mathf.Abs(cube.y)), Mathf.Round(Mathf.Abs(cube.z)));
        Vector3i cell = GameUtils.ObjectToWorld(Position);
        var chunk = _world.World.GetChunk(cell.x, cell.y, cell.z);

        if (!chunk.Ready)
        {
            return;
        }

        // Chunk-local coordinates of the footprint's middle; the chunk position's y component is
        // taken from the world z.
        int lx = cell.x - chunk.Position.x + size.x / 2;
        int lz = cell.z - chunk.Position.y + size.z / 2;
        int y = Config.ChunkY - 1;

        // Scans down from the top for the first non-empty block, and y++ puts the preview on the
        // cell above it; an empty column ends the loop at -1 and lands on 0.
        for (; y >= 0; y--)
        {
            if (chunk.GetBlock(lx, y, lz) != 0)
            {
                break;
            }
        }

        y++;

        cell.y = y;
        Position.y = y;
        // For a 4 by 6 footprint at Position (10, y, 20), centerBack is (12, y, 23); turned 90
        // degrees the cube is 6 by 4, so the bounds start from ObjectToWorld of (9, y, 21).
        Vector3 centerBack = Position + new Vector3(size.x / 2f, 0, size.z / 2f);
        Vector3i minCorner = GameUtils.ObjectToWorld(centerBack - new Vector3(cube.x / 2, 0, cube.z / 2));

        Bounds = new Bounds
        {
            min = minCorner,
                   max = minCorner + cube
        };
        CanBuild = _buildingManager.Available(Bounds);

        // Aligned mode centers the preview on the snapped bounds; otherwise it turns around the
        // unsnapped centerBack at the raw Position.
        if (align)
        {
            Center.position = new Vector3(Bounds.center.x, Position.y, Bounds.center.z);
            this.transform.position = Center.position - new Vector3(size.x / 2f, 0, size.z / 2f);
            this.transform.rotation = Quaternion.identity;
            this.transform.RotateAround(Center.position, Vector3.up, Rotation);
        }
        else
        {
            Center.position = centerBack;
            this.transform.position = Position;
            this.transform.rotation = Quaternion.identity;
            this.transform.RotateAround(Center.position, Vector3.up, Rotation);
        }
    }

    public void UpdateBuilding()
    {
        if (Blocks == null)
        {
            return;
        }

        try
        {
            byte[] arr = new byte[Blocks.Length];
            for (int i = 0; i < Blocks.GetLength(0); i++)
            {
                for (int j = 0; j < Blocks.GetLength(2); j++)
                {
                    // Copies the bottom layer (y = 0) into arr at index i*sizeZ*sizeY + j; every
                    // other entry stays zero.
                    arr[i*Blocks.GetLength(2)*Blocks.GetLength(1) + 0*Blocks.GetLength(1) + j] = Blocks[i, 0, j];
                }
            }
            MyDebuger.Debuger.Log("SIZE:" + new Vector3i(Blocks.GetLength(0), Blocks.GetLength(1), Blocks.GetLength(2)));

            // The mesh comes back through ReceiveMesh, kept in a field while native code holds it;
            // the position is updated now, not when it arrives.
            _callback = ReceiveMesh;
            Dll.Instance.GenerateCustomMesh(arr, Blocks.GetLength(0), Blocks.GetLength(1), Blocks.GetLength(2), _callback);
            UpdatePosition(true);
        }
        catch (Exception e)
        {
            Debuger.LogError(e);
        }
    }

    /// <summary>
    /// Reads index 0 of the native result as solid and index 1 as liquid, copies each into a
    /// RawMeshData buffer and merges both into this object's mesh, creating one if there is none.
    /// Both buffers are disposed after the copy.
    /// </summary>
    private void ReceiveMesh(Voxel.Math.Vector2i xy, IntPtr data)
    {
        int count = Dll.Instance.GetVertexCount(data, 0);
		
        RawMeshData rawSolid = new RawMeshData(count);
        Dll.Instance.PeekMesh(data, 0, rawSolid.Ptr);

        count = Dll.Instance.GetVertexCount(data, 1);
        RawMeshData rawLiquid = new RawMeshData(count);
        Dll.Instance.PeekMesh(data, 1, rawLiquid.Ptr);

        MeshFilter mf = GetComponent<MeshFilter>();
        if (mf.mesh == null)
        {
            mf.mesh = new Mesh();
        }

        Mesh mesh = mf.mesh;
        RawMeshData.ToMesh(mesh, rawSolid, rawLiquid);

        mesh.RecalculateBounds();

        rawSolid.Dispose();
        rawLiquid.Dispose();
    }
}
