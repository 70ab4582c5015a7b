/*
 * Toggles the assigned debug box and its children on or off each time the attached UI button is
 * clicked.
 */
using UnityEngine;
using Libs;

public class DebugBoxButton : MonoBehaviour {

    public GameObject DebugBox;

    // Use this for initialization
    void Awake () {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(Click));
	}
    public void Click() {
        DebugBox.SetActiveRecursively(!DebugBox.active);
    }
}
