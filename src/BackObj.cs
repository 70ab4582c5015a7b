/*
 * Keeps a shared list of every enabled object that carries this component, in enable order, so the
 * last entry is the most recently enabled one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BackObj : MonoBehaviour
{
    public static List<GameObject> ObjStack=new List<GameObject>();
    private void OnEnable()
    {
        ObjStack.Add(this.gameObject);
    }
    private void OnDisable()
    {
        ObjStack.Remove(this.gameObject);
    }
}
