/*
 * Drives a fill sprite for press-and-hold on blocks. Each ray hit from the input controller is
 * checked for a CubeSelector on a holdable block. While the touch stays near where it began and on
 * the same block, the sprite fills over the long-click time and the block's OnHold fires. Update
 * clears the timer and hides the display when there is no touch or holding is off.
 */
using Libs;
using Libs.Unity.Attributes;
using Voxel;
using Voxel.Math;
using Voxel.World;
using UnityEngine;
using Debuger = MyDebuger.Debuger;

public class HoldNotifiy : YcBehaviour
{
	public UISprite Sprite;
	public GameObject Display;
	[MonoBean] private InputControllor _controller;
	[MonoBean] private Player _player;
	[MonoBean] private UnityWorld _world;

	void Start()
	{
		_controller.OnObjectRayHit += HoldDetect;
	}
	public float lastHit = -1f;
	private Vector3i lastPosition;
	private Vector2 beginPos;
	public float DistThreshold=12f;

	private void HoldDetect(RaycastHit[] hits)
	{
		if (!CubeSelector.EnableHold)
		{
			return;
		}
		bool hide = true;

		for (int i=0;i<hits.Length;i++)
		{
			RaycastHit hitInfo = hits[i];
			var select =hitInfo.transform.GetComponent<CubeSelector>();
			if (select==null)
			{
				continue;
			}

			BlockState block=0;
			// Heights outside 0 to ChunkY-1 are skipped before the world lookup, and a lookup that
			// throws also skips the hit.
			if (select.Position.y>=Config.ChunkY||select.Position.y<0)
			{
				continue;
			}
			try
			{
				block = _world.State[select.Position];
			}
			catch (System.Exception)
			{
				continue;
			}
			
			// Holdable means both TransParent and Unwalkable are set, or Add is set without
			// Walkable.
			var holdable = block.HasFlag(BlockState.TransParent | BlockState.Unwalkable);
			holdable |= block.HasFlag(BlockState.Add) && !block.HasFlag(BlockState.Walkable);

			if (holdable)
			{
				hide = false;
				if (_controller.CurrentTouch!=null)
				{
					if (lastHit<0)
					{
						lastHit = Time.realtimeSinceStartup;
						lastPosition = select.Position;
						beginPos = _controller.CurrentTouch.pos;
					}
					if (Vector2.Distance(_controller.CurrentTouch.pos,beginPos)<DistThreshold && select.Position == lastPosition)
					{
						transform.position = _controller.CurrentTouch.pressedCam.ScreenToWorldPoint(_controller.CurrentTouch.pos);
						var hold = Time.realtimeSinceStartup - lastHit;

						// The first 20% of the threshold shows nothing: with a 1 s threshold and
						// 0.6 s held, fill is 0.4 and the sprite shows 0.4 / 0.8 = 0.5.
						var fill = Mathf.Clamp01(hold/_controller.LongClickThreshold) - 0.2f;
						Sprite.fillAmount = Mathf.Clamp01(fill/0.8f);
						if (fill>0.01f)
						{
							_controller.Handled = true;
							Display.SetActiveRecursively(true);
						}
						if (hold > _controller.LongClickThreshold)
						{
							select.OnHold(_player.gameObject, i);
							// Restarting the timer repeats OnHold once per threshold while the
							// touch is held.
							lastHit = Time.realtimeSinceStartup;
						}
					}
					else
					{
						// -One has y = -1, which never matches a valid position, so the hold stays
						// cancelled until the touch ends and lastHit resets.
						lastPosition = -Vector3i.One;
						Display.SetActiveRecursively(false);
					}
				}
				else
				{
					lastHit = -1f;
					Display.SetActiveRecursively(false);
				}
			}	
		}
		if (hide)
		{
			Display.SetActiveRecursively(false);
		}
	}

	void Update()
	{
	    if (_controller.CurrentTouch==null || !CubeSelector.EnableHold)
	    {
			lastHit = -1f;
			Display.SetActiveRecursively(false);
	    }
	}
}
