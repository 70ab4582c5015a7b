/*
 * Wraps voxel chunk data as a scene object: Init places it from the data's position and raises
 * OnInit, Save raises OnSave, and destruction saves before freeing its three meshes.
 */
using System;
using MyDebuger;
using UnityEngine;
using Voxel.World;

public class Chunk : MonoBehaviour {
  public UnityWorld World;

  public MeshFilter Opaque;
  public MeshFilter AlphaTest;
  public MeshFilter Transparent;
  public MeshRenderer[] Renderers;

  public Voxel.World.Chunk Data;
  public bool Active;
  public bool Lock;

  public Chunk() {
    Active = false;
    Data = new Voxel.World.Chunk(IntPtr.Zero);
  }

  public enum ChunkState {
    Created,
    Ready,
    Died
  }

  public ChunkState State;

  public event Action OnInit;
  public event Action OnSave;

  private void Start() {
    Renderers = GetComponentsInChildren<MeshRenderer>();
    Init();
  }

  public void Init() {
    // The data's 2D position maps x to world x and y to world z, with height fixed at 0.
    transform.position = new Vector3(Data.Position.x, 0, Data.Position.y);
    Lock = false;

    if (OnInit != null) {
      OnInit();
    }
  }

  public void Save() {
    // A chunk whose data reports None raises no save event.
    if (Data.None) {
      return;
    }

    if (OnSave != null) {
      OnSave();
    }
  }

  private void OnDestroy() {
    // Each mesh is freed in its own try, so a missing reference on one is logged and the others
    // are still destroyed.
    Save();

    try {
      if (Opaque.mesh != null) {
        Destroy(Opaque.mesh);
      }
    }
    catch (MissingReferenceException e) {
      Debuger.LogWarning(e);
    }

    try {
      if (AlphaTest.mesh != null) {
        Destroy(AlphaTest.mesh);
      }
    }
    catch (MissingReferenceException e) {
      Debuger.LogWarning(e);
    }

    try {
      if (Transparent.mesh != null) {
        Destroy(Transparent.mesh);
      }
    }
    catch (MissingReferenceException e) {
      Debuger.LogWarning(e);
    }
  }
}
