/*
 * Closes a window by deactivating the assigned Parent object and all its children when the
 * UIButton on this object is clicked.
 */
using UnityEngine;
using MyDebuger;

[RequireComponent(typeof(UIButton))]
public class CloseButton : MonoBehaviour
{
    public GameObject Parent;
    private UIButton _button;

    // Use this for initialization
    void Start()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.Add(new EventDelegate(Close));
    }

    public void Close()
    {
        Parent.SetActiveRecursively(false);
    }
}
