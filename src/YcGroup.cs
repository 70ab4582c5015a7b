/*
 * Raises AfterEnable and AfterDisable when the component is enabled or disabled; each is skipped
 * while it has no subscribers.
 */
using System;
using UnityEngine;


public class YcGroup : MonoBehaviour
{
    /// <summary>
    /// 激活时回调。
    /// </summary>
    public event Action AfterEnable;
    /// <summary>
    /// 失活时回调。
    /// </summary>
    public event Action AfterDisable;

    void OnEnable()
    {
        if (AfterEnable != null) AfterEnable();
    }

    void OnDisable()
    {
        if (AfterDisable != null) AfterDisable();
    }
}
