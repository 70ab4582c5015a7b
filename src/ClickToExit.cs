/*
 * Quits the application when this object's UIButton is clicked.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class ClickToExit : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(Application.Quit));
    }
}
