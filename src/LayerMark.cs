/*
 * Sets its GameObject's layer to Layer on Awake, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LayerMark : MonoBehaviour
{
    public bool Lock;
    public int Layer;

    void Awake()
    {
        gameObject.layer = Layer;
    }
}
