/*
 * On its first Update, sets the whole object's active state to Visible, then disables itself.
 */
using UnityEngine;

public class PreLoadUI : MonoBehaviour {

    public bool Visible = false;

	void Update () {
	    gameObject.SetActiveRecursively(Visible);
	    enabled = false;
	}
}
