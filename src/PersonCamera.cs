/*
 * Orbits a camera around a target using yaw x and pitch y, built up in LateUpdate from smoothed
 * touch or mouse input. It switches between first person (distance 0) and third person, and stores
 * that choice in Pref. In third person a voxel raycast pulls the camera in front of any block
 * between it and the target. Start must run first: it loads sensitivity and cull distances, sets
 * _start, applies the saved mode, and calls OnEnable to read the starting angles from the
 * transform.
 */
using System;
using UnityEngine;
using MyDebuger;
using Libs;
using Libs.Unity.Attributes;
using Voxel.Math;
using Voxel.World;

public class PersonCamera : YcBehaviour
{
    [MonoBean]
    InputControllor controller;
    [MonoBean]
    Player player;
    public float RoateSpeed;
    public Transform target;
    public GameObject SelfBody;
    //distance of tht camera, in third person mode, it is the distance to its target.
    float distance = 0.0f;

    public float x = 0.0f;
    public float y = 0.0f;

    public float sensitivity;

    /// <summary>
    /// Set in Start; OnEnable and LookAt skip their angle and mode setup until then.
    /// </summary>
    bool _start = false;
    
    //should it be first person camera, or third person camera
    bool firstPerson = true;
    public bool FirstPerson    
    {
        get { return firstPerson; }
        set{
            // The field starts true, so a saved value of 1 returns here in Start; the later
            // OnEnable call still applies the camera state.
            if(firstPerson == value) return;
            Pref.SetInt("FirstPerson",value ? 1 : 0);
            if(SingletonScript<FloatNotify>.Instance){
                if(value)
                {
                    SingletonScript<FloatNotify>.Instance.ShowNotify("Switch to First-Person View");
                }
                else
                {
                    SingletonScript<FloatNotify>.Instance.ShowNotify("Switch to Third-Person View");
                }
            }
            UpdateCameraState(value);
        }
    }

    public CullSetting Cull;

    void UpdateCameraState(bool value)
    {
        distance = value ? 0 : thridPersonDistance;
        firstPerson = value;

        if(!firstPerson)
        {
            // In third person the reach is measured from the camera, so it grows by the camera
            // distance: 5 + player.RaycastDist with the default distance.
            controller.RaycastDist = distance + player.RaycastDist;
        }
        else
        {
            controller.RaycastDist = player.RaycastDist;
        }
        
        // The player's own body is shown only in third person.
        SelfBody.SetActiveRecursively(!firstPerson);
    }

    [Serializable]
    public class CullSetting
    {
        /// <summary>
        /// One cull distance per layer, 32 in all, passed to Camera.layerCullDistances, where 0
        /// means the far clip plane is used.
        /// </summary>
        public float[] CullDistances = new float[32];
    }

    //the distance of the camera, when the camera changed its perspective mode to
    //third person, it will hover at this distance to its' target.
    public float thridPersonDistance = 5.0f;
    public float xAngle = 30.0f;
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    public float yMinLimit = -20.0f;
    public float yMaxLimit = 80.0f;
    public float smoothSensitivity = 5.0f;
    Vector2 input = Vector2.zero;
    
    void OnEnable()
    {
        if(_start)
        {
            var angels = transform.eulerAngles;
            x = angels.y;
            // Euler x lies in 0–360, so values above yMaxLimit are turned negative: 350 becomes
            // -10. xAngle is subtracted because UpdateCamera adds it back; -10 gives y = -40.
            if (angels.x > yMaxLimit)
                y = angels.x - 360.0f - xAngle;
            else
                y = angels.x - xAngle;
            
            if(rigidbody)
            {
                rigidbody.freezeRotation = true;
            }
            
            UpdateCameraState(FirstPerson);
        }
    }
    
    public void LookAt(Vector3 Target)
    {
        // Before Start has run, only the transform turns; x and y keep their old values, so the
        // next UpdateCamera overwrites this rotation.
        transform.LookAt(Target);
        if(_start)
        {
            var angels = transform.eulerAngles;
            x = angels.y;
            if (angels.x > yMaxLimit)
                y = angels.x - 360.0f - xAngle;
            else
                y = angels.x - xAngle;
            
            if(rigidbody)
            {
                rigidbody.freezeRotation = true;
            }
            
            UpdateCameraState(FirstPerson);
        }
    }

    public void UpdateCullSetting(CullSetting setting)
    {
        Cull = setting;
        GetComponent<Camera>().layerCullDistances = Cull.CullDistances;
    }

    void Start ()
    {
        sensitivity = Pref.GetFloat ("Sensitivity", 0.5f);
        
        UpdateCullSetting(Cull);

        _start = true;

        FirstPerson = Pref.GetInt("FirstPerson", 1) == 0 ? false : true;
    
        OnEnable ();
    }

    protected override void LateUpdate ()
    {
        base.LateUpdate ();
        if (target)
            UpdateCamera (true);
    }

    public float sen_value;

    void UpdateCamera (bool smooth = true)
    {
        var input = GetInput ();
        sen_value = Settings.CalcSensitivity (sensitivity);
        // With input 1, xSpeed 250 and a sensitivity value of 1, yaw moves 5 degrees in one frame.
        x += input.x * xSpeed * 0.02f * sen_value;
        y -= input.y * ySpeed * 0.02f * sen_value;

        if(smooth)
        {
            // LateUpdate always passes true. With the defaults, y stays in -20..80, so the final
            // pitch y + xAngle stays in 10..110 degrees.
            y = ClampAngle (y, yMinLimit, yMaxLimit);
        }
        
        Quaternion rotation = Quaternion.Euler (y + xAngle, x, 0);
        float usedDist = distance;
        if (!FirstPerson) {
            // Casts from the target backwards along the view direction, where the camera sits.
            Ray ray = new Ray(target.position, -rotation.GetForwardVector());
            //the camera is pulled in front of any block between it and its target
            //so the view is not blocked.
            var list = BlockRay.RaycastAll(ray, distance, false);
            foreach (var vi in list)
            {
                var bounds = vi.ToBounds();
                float dist;
                // Each hit block's bounds give the distance at which the ray enters it; the
                // nearest one wins.
                bounds.IntersectRay(ray, out dist);
                usedDist = Mathf.Min(dist, usedDist);
            }
            
            //the camera should not goes to far, so it has a 0.2 meter of shrink.
            usedDist -= 0.2f;

            // Never closer than 0.9.
            usedDist = Mathf.Max(usedDist, 0.9f);
        }

        // The distance moves toward usedDist by at most 0.3 per frame. Going from third person (5)
        // to first person (0) therefore takes 17 frames.
        currentDist = Mathf.Sign(usedDist - currentDist) * Mathf.Min(Mathf.Abs(currentDist - usedDist), 0.3f) + currentDist;

        transform.rotation = rotation;
        transform.position = rotation * new Vector3 (0.0f, 0.0f, -currentDist) + target.position;
    }

    float currentDist;

    Vector2 GetInput()
    {
        // Touch input is used whenever a controller exists; the mouse axes are read only when it
        // is null.
        if (controller != null)
        {
            // A touch counts as a drag only after its total movement passes ClickDistThreshold, so
            // taps do not turn the camera.
            if (controller.CurrentTouch != null &&
                controller.CurrentTouch.totalDelta.magnitude > controller.ClickDistThreshold)
            {
                // Exponential smoothing: with deltaTime 0.016 and smoothSensitivity 5, each frame
                // closes 8% of the gap to the touch delta.
                input.x = Mathf.Lerp(input.x, controller.CurrentTouch.delta.x, Time.deltaTime*smoothSensitivity);
                input.y = Mathf.Lerp(input.y, controller.CurrentTouch.delta.y, Time.deltaTime*smoothSensitivity);
            }
            else
            {
                // With no drag, the input decays toward zero, so the camera keeps turning briefly
                // before it stops.
                input.x = Mathf.Lerp(input.x, 0, Time.deltaTime*smoothSensitivity);
                input.y = Mathf.Lerp(input.y, 0, Time.deltaTime*smoothSensitivity);
            }
            return input;
        }
        else
        {
            input.x = Mathf.Lerp(input.x, Input.GetAxis("Mouse X"), Time.deltaTime * smoothSensitivity);
            input.y = Mathf.Lerp(input.y, Input.GetAxis("Mouse Y"), Time.deltaTime * smoothSensitivity);
            return input;
        }
    }

    static float ClampAngle (float angle, float min, float max)
    {
        // Removes at most one full turn before clamping to the pitch limits.
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp (angle, min, max);
    }
}
