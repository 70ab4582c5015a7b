/*
 * Keeps a label showing the player's name: filled at start, updated on each name change, and
 * unsubscribed on destroy.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class NameDisplay : YcBehaviour
{
	[MonoBean]
	private Player player;
	
	private UILabel label;
	
	public void Start ()
	{
		label = GetComponent<UILabel>();
		player.NameChanged += UpdateText;
		UpdateText(player.Name);
	}
	
	private void UpdateText(string str)
	{
		label.text = str;
	}

	public void OnDestroy()
	{
		player.NameChanged -= UpdateText;
	}
}
