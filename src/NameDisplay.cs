using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class NameDisplay : YcBehaviour
{
	[MonoBean]
	private Player player;
	
	private UILabel text;
	
	public void Start ()
	{
		text = GetComponent<UILabel>();
		// Subscribes before the first draw; OnDestroy removes this handler.
		player.NameChanged += UpdateText;
		UpdateText(player.Name);
	}
	
	private void UpdateText(string str)
	{
		text.text = str;
	}

	public void OnDestroy()
	{
		player.NameChanged -= UpdateText;
	}
}
