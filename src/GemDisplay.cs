/*
 * Keeps a label showing the backpack's gem count: filled at start, updated on each change, and
 * unsubscribed when the object is destroyed.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class GemDisplay : YcBehaviour
{
	[MonoBean]
	private Player player;
	
	private UILabel label;
	
	public void Start ()
	{
		label = GetComponent<UILabel>();
		player.Backpack.GemChanged += UpdateText;
		UpdateText(player.Backpack.Gem);
	}
	
	private void UpdateText(int gem)
	{
		label.text = gem + string.Empty;
	}

	public void OnDestroy()
	{
		player.Backpack.GemChanged -= UpdateText;
	}
}
