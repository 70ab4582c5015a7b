/*
 * Shows or hides target objects by the player's move state. The handlers are added once in Start,
 * after which the component disables itself while the subscriptions stay in place.
 */
using System.Collections.Generic;
using Libs;
using UnityEngine;
using Libs.Unity.Attributes;

public class MoveStateShowHide : YcBehaviour
{
    [MonoBean] private PlayerController _controller;

    [System.Serializable]
    public class ShowParam
    {
        public PlayerController.MoveState Listener;

        public bool Show;
        public GameObject Target;
    }

    public ShowParam[] List;

    private void Start()
    {
        _controller.OnStateChanged += (state) => MyDebuger.Debuger.Log(state);

        for (int i = 0; i < List.Length; i++)
        {
            // Each loop pass gets its own local, so every handler keeps its own entry.
            ShowParam param = List[i];
            _controller.OnStateChanged += (state) =>
            {
                // A state equal to Listener sets Target active to Show, and any other state sets
                // the opposite.
                if (state == param.Listener)
                {
                    param.Target.SetActiveRecursively(param.Show);
                    MyDebuger.Debuger.Log(param.Target);
                }
                else
                {
                    param.Target.SetActiveRecursively(!param.Show);
                }
            };
        }
        enabled = false;
    }
}
