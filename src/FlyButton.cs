/*
 * Toggles the player between Fly and Walk movement states when the attached UIButton is clicked.
 */
using UnityEngine;

using Layout = Libs.Unity.Attributes.LayoutAttribute;
using Libs.Unity.Attributes;
using Libs;

public class FlyButton : YcBehaviour
{
    UIButton button;
    [MonoBean]
    Player player;
    
    public void Start()
    {
        button = GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(OnClickEvent));
    }

    public void OnClickEvent()
    {
        // The target state is decided from the current one. Fly() is called at once, while the
        // state assignment is deferred through Invoke.
        var fly = player.gameObject.GetComponent<PlayerController>().State != PlayerController.MoveState.Fly;
        Invoke(() =>
            {
                player.gameObject.GetComponent<PlayerController>().State = fly ? PlayerController.MoveState.Fly : PlayerController.MoveState.Walk;
            });
        if (fly)
        {
            player.gameObject.GetComponent<PlayerController>().Fly();
        }
    }
}
