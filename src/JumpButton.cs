/*
 * Makes the player controller jump when the button is clicked, then raises OnClickAction for any
 * listeners.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using MyDebuger;

[RequireComponent(typeof(UIButton))]
public class JumpButton : YcBehaviour
{
    public event Action OnClickAction;

    [MonoBean]
    private PlayerController _controller;

    private UIButton _button;

    // Use this for initialization
    public void Start()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.Add(new EventDelegate(Click));
    }

    public void Click()
    {
        Debuger.Log("Jump");

        _controller.Jump();

        // The event is null while nobody is subscribed, hence the check.
        if (OnClickAction != null)
            OnClickAction();
    }
}
