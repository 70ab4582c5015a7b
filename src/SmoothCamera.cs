/*
 * Each LateUpdate turns toward Rotation by Time.deltaTime*Damping of the remaining angle, which is
 * a tenth per frame at Damping 6 and 60 fps.
 */
using Libs;
using UnityEngine;

public class SmoothCamera : MonoBehaviour
{
    public float Damping = 6.0f;
    private Camera _camera;
    public Quaternion Rotation;

    void Start()
    {
        _camera = GetComponent<Camera>();
        Rotation = _camera.transform.rotation;
    }

    void LateUpdate()
    {
        transform.rotation = Quaternion.Slerp(transform.rotation, Rotation, Time.deltaTime * Damping);
    }
}
