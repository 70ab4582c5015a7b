/*
 * At Awake, splits Container's width evenly among the direct children and sets it on each child
 * that has a UIWidget. For example, width 500 and 3 children gives each child 166, truncated.
 */
using UnityEngine;
using Libs;

[RequireComponent(typeof(UIGrid))]
public class YcList : MonoBehaviour
{
    public UIWidget Container;

    // Use this for initialization
    void Awake()
    {
        int childrenCount = transform.childCount;

        float width = Container.width / (float)childrenCount;

        for (int i = childrenCount - 1; i >= 0; i--)
        {
            var child = transform.GetChild(i);
            UIWidget widget = child.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.width = (int)width;
            }
        }
    }
}
