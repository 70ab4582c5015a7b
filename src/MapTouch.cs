/*
 * Handles touch input for the map view. OnDrag and OnClick are received through UICamera. Drags
 * either rotate MapCamera's Position angles or move Target on x and z. A click raycasts the blocks
 * and places Hint on the block above the hit. Update projects Hint and the player into UI space,
 * hides markers whose chunk is not active, and turns two-finger pinches into changes of
 * Camera.Distance.
 */
using UnityEngine;

using Libs;
using Libs.Unity;
using Voxel.Math;
using Voxel.World;
using MyDebuger;

using Layout = Libs.Unity.Attributes.LayoutAttribute;

using Libs.Unity.Attributes;
public class MapTouch : YcBehaviour
{

    [MonoBean]
    Player player;
    public MapCamera Camera;
    public GameObject Hint;
    public GameObject HintUI;
    public GameObject PlayerUI;
    public GameObject Target;
    public Vector2 Speed;
    /// <summary>
    /// x and y are the lower and upper bounds for Camera.Position.y.
    /// </summary>
    public Vector2 Clamp = new Vector2(-0.9f, -0.5f);
    public DragType Drag;
    bool zoomable = false;
    float lastDis = 0;
    bool _bubble = false;
    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;

    public float MaxDist;
    public float MinDist = 0;

    public enum DragType
    {
        None,
        Rotate,
        Move
    }

    UICamera.MouseOrTouch[] touches = new UICamera.MouseOrTouch[2];

    void OnDrag(Vector2 input)
    {
        switch (Drag)
        {
            case DragType.None:
                break;
            case DragType.Rotate:
                // Rotation is skipped while two fingers are down, so a pinch does not also rotate.
                if (Input.touchCount != 2)
                {
                    Camera.Position.x += input.x * Speed.x;
                    Camera.Position.y += input.y * Speed.y;
                    Camera.Position.y = Mathf.Clamp(Camera.Position.y, Clamp.x, Clamp.y);
                }
                break;
            case DragType.Move:
                if (UICamera.touchCount == 1)
                {
                    var vec = Target.transform.position;
                    // Each event moves by at most 15 units of input per axis. For example, input.x
                    // of 40 is cut to 15, and Target's x then falls by 15 × Speed.x.
                    var x = Mathf.Clamp(input.x, -15, 15);
                    var z = Mathf.Clamp(input.y, -15, 15); ;
                    vec.x -= x * Speed.x;
                    vec.z += z * Speed.y;
                    Target.transform.position = vec;
                }
                break;
        }
    }

    /// <summary>
    /// Update hides Hint and its UI marker on the next frame once the flag is cleared.
    /// </summary>
    public void HideBubble()
    {

        _bubble = false;
    }

    void OnClick()
    {

        var ray = Camera.Camera.ScreenPointToRay(UICamera.currentTouch.pos);
        Vector3i pos;
        if (BlockRay.Raycast(ray, out pos, 100000))
        {
            Debuger.Log(pos);
            // The hint stands in the centre of the block above the one that was hit.
            Hint.transform.position = GameUtils.ToBlockCenter(pos + Vector3i.Up);
            _bubble = true;
        }
    }

    void Update()
    {
        // World positions are taken to screen space through the map camera, then back into the UI
        // camera's world, with z zeroed to sit on the UI plane.
        Vector3 hintPos = UICamera.currentCamera.ScreenToWorldPoint(Camera.Camera.WorldToScreenPoint(Hint.transform.position));
        hintPos.z = 0;
        HintUI.transform.position = hintPos;

        Vector3 playerPos = UICamera.currentCamera.ScreenToWorldPoint(Camera.Camera.WorldToScreenPoint(player.transform.position));
        playerPos.z = 0;
        PlayerUI.transform.position = playerPos;

        var visible = Camera.CheckVisible(Hint.transform.position);
        // Hint is shown only when a bubble is set and its chunk is active.
        if (!_bubble)
        {
            Hint.SetActiveRecursively(false);
            HintUI.SetActiveRecursively(false);
        }
        else
        {
            Hint.SetActiveRecursively(visible);
            HintUI.SetActiveRecursively(visible);
        }
        PlayerUI.SetActiveRecursively(Camera.CheckVisible(player.transform.position));

        // Stores at most the first two touches over this object, while count keeps counting beyond
        // two.
        int count = 0;
        for (int i = 0; i < UICamera.touchCount; i++)
        {
            var touch = UICamera.GetTouch(i);
            if (touch.current == gameObject)
            {
                if (count < 2)
                    touches[count] = touch;
                count++;
            }

        }
        if (count == 2)
        {

        }
        else if (count == 1 && Drag == DragType.Rotate)
        {
            Camera.Position.x += touches[0].delta.x * Speed.x;
            Camera.Position.y += touches[0].delta.y * Speed.y;
            Camera.Position.y = Mathf.Clamp(Camera.Position.y, Clamp.x, Clamp.y);
        }

        // zoomable is true only if the previous frame also had two touches. The first frame of a
        // pinch therefore just records lastDis, so the zoom does not jump.
        if (count != 2)
        {
            zoomable = false;
        }

        if (zoomable)
        {
            // Spreading the fingers gives a positive Amount and reduces Distance. For example,
            // going from 200 to 230 pixels apart with orthoZoomSpeed 0.5 lowers Distance by 15,
            // clamped to the range MinDist to MaxDist.
            float distance = Vector2.Distance(touches[0].pos, touches[1].pos);
            float Amount = distance - lastDis;
            Camera.Distance = Mathf.Clamp(Camera.Distance - Amount * orthoZoomSpeed, MinDist, MaxDist);
        }
        if (count == 2)
        {
            zoomable = true;
            lastDis = Vector2.Distance(touches[0].pos, touches[1].pos);
        }
    }

}
