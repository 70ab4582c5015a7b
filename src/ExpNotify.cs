/*
 * Fills a progress bar with the player's experience divided by its maximum, once at start and on
 * each change; a zero maximum shows a full bar.
 */
using Libs;
using Libs.Unity.Attributes;
using Voxel.Math;
using Voxel.World;
using UnityEngine;

public class ExpNotify : YcBehaviour
{
	[MonoBean] private Player _player;
	public UIProgressBar Bar;

	void Start()
	{
		_player.ExpChanged += OnPlayerExpChanged;
		OnPlayerExpChanged(_player.Exp);
	}

	private void OnPlayerExpChanged(int i)
	{
		if (_player.ExpMax == 0)
		{
			Bar.value = 1;
		}
		else
		{
			Bar.value = (float) i/_player.ExpMax;
		}
	}
}
