using UnityEngine;
using MyDebuger;

/// <summary>
/// Registers itself with WidgetList on creation and destroys its own object if it is refused.
/// </summary>
public class ManagedWidget : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        if (!WidgetList.Insert(gameObject))
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
