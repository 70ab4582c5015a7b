/*
 * Passes this object's trigger enter, exit and stay events on to whatever handlers other code
 * assigns to the three public delegates. When a delegate is null, its event is ignored.
 */
using System;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

public class FrontCheck : MonoBehaviour
{
    public Action<Collider> TriggerEnter;
    public Action<Collider> TriggerExit;
    public Action<Collider> TriggerStay;

    private void OnTriggerEnter(Collider other)
    {
        if (TriggerEnter != null) TriggerEnter(other);
    }

    private void OnTriggerExit(Collider other)
    {
        if (TriggerExit != null) TriggerExit(other);
    }

    private void OnTriggerStay(Collider other)
    {
        if (TriggerStay != null) TriggerStay(other);
    }

  }
