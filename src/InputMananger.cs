/*
 * Empty component: Awake runs when it loads but does nothing.
 */
using UnityEngine;

public class InputMananger : MonoBehaviour
{
    void Awake()
    {
    }
}
