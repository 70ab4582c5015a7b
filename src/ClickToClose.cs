/*
 * Hides Target and its children when this object is clicked.
 */
using UnityEngine;

public class ClickToClose : UnityEngine.MonoBehaviour
{

	public GameObject Target;

	void OnClick()
	{
		Target.SetActiveRecursively(false);
	}
}
