/*
 * Toggles the player's move state on each click: any state other than Run becomes Run, and Run
 * becomes Walk. The change is applied through Invoke.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class RunButton : YcBehaviour
{
	private UIButton button;

	[MonoBean] Player player;

    public void Start ()
	{
		button = GetComponent<UIButton>();
		button.onClick.Add(new EventDelegate(OnClickEvent));
	}
	
	public void OnClickEvent()
	{
		bool running =
			!(player.gameObject.GetComponent<PlayerController>().State == PlayerController.MoveState.Run);

		Invoke(() => player.gameObject.GetComponent<PlayerController>().State = running
			? PlayerController.MoveState.Run
			: PlayerController.MoveState.Walk);
	}
}
