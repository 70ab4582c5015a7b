/*
 * Tracks a single press, raycasts from it while held and turns a short, steady release into a
 * click. OnPress stores the touch on press; the Raycast coroutine started in Start then casts a
 * voxel ray and, after waiting for the fixed update, a physics ray each frame from that touch's
 * position. The voxel hits raise OnBlockRayHit, which moves the selection cube, and the physics
 * hits are sorted by distance before OnObjectRayHit. On release, Click reads the hit lists from
 * the last cast, runs InteractAble click callbacks and then tries to place a building block.
 */
using Libs;
using Libs.Unity.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

public interface ITouchControllor {
	void OnPress(bool isDown);
	void OnDoubleClick();
}
public class InputControllor : YcBehaviour,ITouchControllor {
	public Camera Camera;
	public float RaycastDist;
	
	public LayerMask Layers;
	
	[MonoBean] protected UnityWorld _world;
	[MonoBean] protected BuildingManager BuildingManager;
	[MonoBean] protected Player Player;
	[MonoBean] protected Sounds _sounds;
	[MonoBean] protected CubeSelector _selector;
	

	public UICamera.MouseOrTouch CurrentTouch;
	public float PressedTime = 0;
	public float LongClickThreshold = 0.8f;
	public float MinClickTime = 0.01f;
	public float ClickDistThreshold = 5;
	private readonly RayComparer _comparer = new RayComparer();
	private RaycastHit[] raycastHits;
	public bool Handled;

	private readonly List<Vector3i> _blockRaycastHits = new List<Vector3i>();

	public event Action<List<Vector3i>> OnBlockRayHit;
	public event Action<RaycastHit[]> OnObjectRayHit;

	public void OnPress(bool isDown)
	{
		if (isDown){
			CurrentTouch = UICamera.currentTouch;
			PressedTime = Time.realtimeSinceStartup;
			Handled = false;
		}else {
            try
            {
                // A release counts as a click only if the press lasted longer than MinClickTime;
                // for example, a 0.005 second tap with the default 0.01 is ignored.
                if (Time.realtimeSinceStartup - this.PressedTime > this.MinClickTime)
                {
                    // totalDelta is the touch's accumulated movement, so moving 5 or more with the
                    // default threshold turns the press into a drag with no click.
                    if ((CurrentTouch.totalDelta).magnitude < this.ClickDistThreshold)
                        this.Click();
                }
            }
            catch (System.Exception ex)
            {
                MyDebuger.Debuger.LogError(ex);
            }

			// Clearing the touch stops the coroutine from raycasting until the next press.
			CurrentTouch = null;
			PressedTime = 0;
		}
	}

	/// <summary>
	/// Runs for the lifetime of the behaviour and reuses one ray for both casts in a pass, so block
	/// and object hits come from the same touch position.
	/// </summary>
	IEnumerator Raycast()
	{
		while (true){
			if (CurrentTouch != null)
			{
				Ray ray = Camera.ScreenPointToRay( CurrentTouch.pos);
				BlockRay.RaycastAll(_blockRaycastHits, ray, RaycastDist, false);
				if (OnBlockRayHit != null)
				{
					OnBlockRayHit(_blockRaycastHits);
				}
				yield return new WaitForFixedUpdate();
				raycastHits = UnityEngine.Physics.RaycastAll(ray, RaycastDist, Layers);
				int ind = Array.FindIndex(raycastHits, (RaycastHit hit) => hit.transform == Player.transform);
				// Sorting nearest first lets Click offer hits to callbacks in order of distance.
				Array.Sort(raycastHits, _comparer);
				if (OnObjectRayHit != null)
				{
					OnObjectRayHit(raycastHits);
				}
			}
			yield return new WaitForEndOfFrame();
		}
	}

	// Use this for initialization
	void Start () {
		OnBlockRayHit += InputControllor_OnBlockRayHit;
		StartCoroutine(Raycast());
	}

	/// <summary>
	/// Shows the cube at the nearest block hit and hides it when the ray hits no block; while
	/// CubeSelector.FixedPosition is set, the cube stays visible but keeps its position.
	/// </summary>
	void InputControllor_OnBlockRayHit(List<Vector3i> hits)
	{
		if (hits.Count > 0)
		{
			if (!cube.active)
			{
				cube.SetActiveRecursively(true);
			}
            if ((!CubeSelector.FixedPosition))
            {
                cube.GetComponent<CubeSelector>().Position = hits[0];
            }
		}
		else
		{
			cube.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// Acts only on the first hit that is filled and not already a building block; the loop breaks
	/// there even if placement returns type 0.
	/// </summary>
	void BuildBuildingBlock(List<Vector3i> hits)
	{
		for (int i = 0; i < hits.Count; i++)
		{
			Vector3i pos = hits[i];
			BlockState blockStatus = _world.State[pos];
			if (blockStatus.HasFlag(BlockState.Filled) && !blockStatus.HasFlag(BlockState.BuildingBlock))
			{
                int buildBlockType = BuildingManager.PlaceBuildingBlock(pos, BuildingManager.Find(pos), 0);
				if (buildBlockType != 0)
				{
					string sound = Voxel.World.Block.BlockDef.List[buildBlockType].PutSound;
                    if (!string.IsNullOrEmpty(sound))
					{
						try
						{
                            _selector.GetComponent<AudioSource>().PlayOneShot(_sounds.clip[sound]);
						}
						catch (Exception ex)
						{
							MyDebuger.Debuger.Log(sound);
							MyDebuger.Debuger.LogError(ex);
						}
					}
					else
					{
                        // Blocks with no PutSound fall back to the put_stone clip.
                        _selector.GetComponent<AudioSource>().PlayOneShot(_sounds.clip["put_stone"]);
					}
				}
				break;
			}
		}
	}

	void Update () {
        if (CurrentTouch == null)
            return;
	}

	public GameObject cube;
    public bool ContinousBuild;
	public void Click()
	{
		// When Handled is set, the click does nothing at all, including no building.
		if (Handled)
			return ;
		for (int i = 0; i < raycastHits.Length; i++)
		{
			RaycastHit hit = raycastHits[i];
			GameObject hitObject = hit.transform.gameObject;
			CubeSelector selector = hitObject.GetComponent<CubeSelector>();
			if (selector)
            {
				// Casting the surface normal to Vector3i gives the face that was hit.
				selector.Direct = (Vector3i)hit.normal;
			}
			InteractAble ableItem = hitObject.GetComponent<InteractAble>();
			if (ableItem != null)
			{
				// The hit's index is passed to the callback; returning false stops later, farther
				// hits from being offered, but building still runs below.
				bool goOn = ableItem.ClickAction(Player.gameObject, i);
				if (!goOn)
					break;
			}
		}
        BuildBuildingBlock(_blockRaycastHits);
	}

	public void OnDoubleClick()
	{
		
	}

	class RayComparer : IComparer<RaycastHit>
	{
		public int Compare(RaycastHit x, RaycastHit y)
		{
			float diff = x.distance - y.distance;
			// Only the sign of the difference is returned, so fractional gaps below 1 still order
			// correctly.
			return Math.Sign(diff);
		}
	}
}
