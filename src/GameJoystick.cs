/*
 * Virtual joystick driven by NGUI press and drag messages. A press moves both knobs to the touch
 * point, drags move Top within a radius of Bottom, and FixedUpdate turns their offset into Axis.
 * When no drag is active, Reset snaps both knobs back to Position and zeroes Axis.
 */
using System;
using UnityEngine;
using MyDebuger;

public class GameJoystick : MonoBehaviour
{
    public Transform Bottom;
    public Transform Top;
    public float Radis = 50;
    [HideInInspector]
    public Vector2 Axis;
    public Action OnClickAction;
    public Transform Position;

    private bool _dragging;
    private int touchID;
    private int lastFingerId = -1;

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            // Remembered so that FixedUpdate can check whether this touch still exists.
            lastFingerId = UICamera.currentTouchID;

            UICamera.MouseOrTouch touch = UICamera.GetTouch(lastFingerId);
            Camera cam = touch.pressedCam;
            Vector3 pos = cam.ScreenToWorldPoint(touch.pos);

            Top.position = pos;
            Bottom.position = pos;
            _dragging = true;
        }
        else
        {
            lastFingerId = -1;
            _dragging = false;
        }
    }

    void FixedUpdate()
    {
        // Axis scales with the local offset of Top from Bottom, so Top 25 units right of Bottom
        // with Radis 50 gives (0.5, 0).
        Axis = new Vector2(Top.localPosition.x - Bottom.localPosition.x, Top.localPosition.y - Bottom.localPosition.y) / Radis;

        if (UICamera.GetTouch(lastFingerId) == null)
        {
            Reset();
        }

        if (!_dragging)
        {
            Reset();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!_dragging)
        {
            Reset();
        }
    }

    void OnDragStart()
    {
        _dragging = true;
    }

    void OnDrag(Vector2 delta)
    {
        UICamera.MouseOrTouch touch = UICamera.GetTouch(UICamera.currentTouchID);

        Camera cam = touch.pressedCam;
        Vector3 pos = cam.ScreenToWorldPoint(touch.pos);

        // The limit is Radis in world units, scaled by Top's lossy x scale; a finger beyond it
        // leaves Top on the circle's edge in the same direction.
        if (Vector3.Distance(pos, Bottom.position) > Radis * Top.lossyScale.x)
        {
            pos = (pos - Bottom.position).normalized * Radis * Top.lossyScale.x + Bottom.position;
        }

        Top.position = pos;
    }

    private void Reset()
    {
        // While a drag is active this does nothing, so the calls from FixedUpdate and Update only
        // take effect after OnPress(false) or OnDragEnd clears _dragging.
        if (_dragging) return;

        Top.position = Position.position;
        Bottom.position = Position.position;

        Axis = Vector2.zero;
    }

    void OnEnable()
    {
        Reset();
    }

    void OnDisable()
    {
        // Unlike Reset, this recenters the knobs even in the middle of a drag.
        Top.position = Position.position;
        Bottom.position = Position.position;

        Axis = Vector2.zero;
    }

    void OnDragEnd()
    {
        _dragging = false;
        Debuger.Log("DragEnd");
        Reset();
    }
}
