/*
 * Calls Stuck, when it is set, as a trigger touches an object whose name contains PhysicBlock.
 */
using System;
using System.Linq;
using UnityEngine;


public class StuckCheck : MonoBehaviour
{
    public Action Stuck;



    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("PhysicBlock"))
            if (Stuck != null)
            {
                Stuck();
            }
    }

}
