using UnityEngine;
using MyDebuger;

/// <summary>
/// Activates a target object on click, chosen either directly or by name, and can move it under a
/// named parent.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class ShowButton : MonoBehaviour
{
    public GameObject Object;
    public string ParentName;
    public string ObjectName;

    private UIButton _button;

    // Use this for initialization
    void Start()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.Add(new EventDelegate(Show));
    }

    void CheckVaild()
    {
        if (Object != null && ObjectName != null)
        {
            Debuger.LogError("Error");
        }
    }

    /// <summary>
    /// 激活物体
    /// </summary>
    public void Show()
    {
        GameObject target;

        // A non-empty ObjectName takes priority over the Object field.
        if (string.IsNullOrEmpty(ObjectName)) target = Object;
        else
        {
            // GameObject.Find only returns active objects, so an inactive target is looked up by
            // its name among all objects.
            target = GameObject.Find(ObjectName) ?? (GameObject) System.Array.Find(Resources.FindObjectsOfTypeAll(typeof(GameObject)), o => o.name == ObjectName);
            Debuger.Log(ObjectName + target.ToString());
        }

        target.SetActiveRecursively(true);

        if (!string.IsNullOrEmpty(ParentName))
        {
            // Reparenting happens after activation; the named parent must likewise be active and
            // findable.
            target.transform.parent = GameObject.Find(ParentName).transform;
        }
    }
}
