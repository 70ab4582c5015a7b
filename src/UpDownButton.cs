/*
 * While the button is held, writes the Focus vector into the player controller's Delta on every
 * physics step.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof(UIButton))]
public class UpDownButton : YcBehaviour {

    public Vector3 Focus;
    [MonoBean]
    PlayerController controller;
    bool pressed = false;
    void OnPress(bool isDown) {
        // NGUI calls OnPress with true on press and false on release.
        pressed = isDown;
    }

    public void FixedUpdate() {
        if (pressed)
            controller.Delta = Focus;
    }
}
