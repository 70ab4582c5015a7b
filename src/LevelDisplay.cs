/*
 * Shows the player's level on a label in the form Lv.5, set in Awake and again on each level
 * change.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class LevelDisplay : YcBehaviour 
{
	[MonoBean]
	private Player _player;

	protected override void Awake()
	{
		base.Awake();
		_player.LevelChanged += OnLevelChanged;
		OnLevelChanged(_player.Level);
	}

	void OnLevelChanged(int level)
	{
		GetComponent<UILabel>().text = string.Format("Lv.{0}", level);
	}
}
