/*
 * Places the map camera on a sphere around Target, using Distance and the angles in Position.
 * While enabled, it passes a list holding Target and Range to ActorManager.UpdateArea whenever
 * Target enters another chunk. Enabling freezes the player's rigidbody in place; disabling
 * restores rotation-only freezing and, two frames later, refreshes the player's position and area.
 * CheckVisible reports whether the chunk under a point is loaded and active.
 */
using System;
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Voxel.World;

using Libs;

using Layout = Libs.Unity.Attributes.LayoutAttribute;

using Libs.Unity.Attributes;
using Libs.Unity;
using Voxel.Math;

public class MapCamera : YcBehaviour
{

    public Camera Camera;
    public Transform Target;
    [MonoBean]
    UnityWorld _world;

    [MonoBean]
    ChunkManager _manager;

    [MonoBean]
    ActorManager _actorManager;

    [MonoBean]
    Player _player;
    public int Range;
    public float Distance;

    public Vector2 Position;

    Voxel.Math.Vector2i _centerChunk = Vector2i.One;

    HashSet<Vector2i> _activeChunks = new HashSet<Vector2i>();

    /// <summary>
    /// Position is reset to 55 and 330 on every call. Each value divided by 360 and multiplied by π
    /// is half its angle in radians: 330 gives 165°, with sin about 0.259 and cos about -0.966, so
    /// the camera sits about 0.97 × Distance above the target. 55 gives 27.5°, so the offset is
    /// about 0.23 × Distance on x and -0.12 × Distance on z.
    /// </summary>
    void SetCamera()
    {
        Camera.orthographicSize = Distance;

        Position.x = 55;
        Position.y = 330;
        Vector3 Pos;
        Pos.x = Distance * Mathf.Sin(Position.y / 360 * Mathf.PI) * Mathf.Cos(Position.x / 360 * Mathf.PI);
        Pos.y = -Distance * Mathf.Cos(Position.y / 360 * Mathf.PI);
        Pos.z = - Distance * Mathf.Sin(Position.y / 360 * Mathf.PI) * Mathf.Sin(Position.x / 360 * Mathf.PI);

        // The half-chunk offset aims the camera at the middle of a chunk-sized square at Target,
        // not at its corner.
        transform.position = Target.position + new Vector3(Voxel.Config.ChunkX / 2f, 0, Voxel.Config.ChunkZ / 2f) + Pos;
    }

    readonly List<KeyValuePair<GameObject, int>> center = new List<KeyValuePair<GameObject, int>>();
    void Update()
    {


        // Range is capped at ActorManager.MaxRange on every frame.
        Range = Mathf.Min(Range, _actorManager.MaxRange);
        SetCamera();
        SetChunks();
    }

    void SetChunks()
    {
        // Only a change of chunk triggers an area update. Because _centerChunk is reset in
        // OnEnable, the first Update after enabling always triggers one.
        var newChunk = GameUtils.ToChunkPos(GameUtils.ObjectToWorld(Target.position));
        if (newChunk == _centerChunk)
            return;
        _centerChunk = newChunk;
        _actorManager.UpdateArea(center);
    }

    void UpdateArea()
    {

    }

    void OnDisable()
    {
        _player.rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        // The coroutine runs on the actor manager, so it keeps going after this object is
        // deactivated.
        _actorManager.StartCoroutine(UpdateArea(0));


    }

    /// <summary>
    /// A delay under 0.01 waits two frame ends; otherwise the delay is waited and then one frame
    /// end. The player position is updated both before and after the wait.
    /// </summary>
    IEnumerator UpdateArea(float delay)
    {
        _player.UpdatePosition();
        if (delay < 0.01f)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }
        else
        {
            yield return new WaitForSeconds(delay);
            yield return new WaitForEndOfFrame();
        }
        _player.UpdatePosition();
        _actorManager.UpdateArea();

    }

    void OnEnable()
    {
        // Freezing every axis keeps the player in place while the map is shown.
        _player.rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY;
        center.Clear();
        center.Add(new KeyValuePair<GameObject, int>(Target.gameObject, Range));
        // OnDisable gave the area back to the player, so the next Update sets the map's again.
        _centerChunk = Vector2i.One;

    }

    /// <summary>
    /// Index holds weak references, so a missing or collected chunk counts as not visible.
    /// </summary>
    public bool CheckVisible(Vector3 position)
    {
        var newChunk = GameUtils.ToChunkPos(GameUtils.ObjectToWorld(position));
        WeakReference refChunk;
        if (_manager.Index.TryGetValue(newChunk, out refChunk) && refChunk.IsAlive)
        {
            var chunk = (Chunk)refChunk.Target;
            return chunk.gameObject.active;
        }
        return false;
    }
}
