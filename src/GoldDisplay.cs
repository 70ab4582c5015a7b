/*
 * Keeps a label showing the backpack's gold count: filled at start, updated on each change, and
 * unsubscribed when the object is destroyed.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class GoldDisplay : YcBehaviour
{
	[MonoBean]
	private Player player;

	private UILabel label;

	public void Start ()
	{
		label = GetComponent<UILabel>();
		player.Backpack.GoldChanged += UpdateText;
		UpdateText(player.Backpack.Gold);
	}
	
	private void UpdateText(int gold )
	{
		label.text = gold + string.Empty;
	}

	public void OnDestroy()
	{
		player.Backpack.GoldChanged -= UpdateText;
	}
}
