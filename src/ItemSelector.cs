/*
 * Holds no behaviour: Start and Update are both empty.
 */
using UnityEngine;

using Voxel.Module;

public class ItemSelector : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
