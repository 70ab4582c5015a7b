/*
 * Flips the active state of the given object and its children.
 */
using UnityEngine;

public class SetEnable : MonoBehaviour 
{
	public void Set(GameObject obj)
	{
		obj.SetActiveRecursively(!obj.active);
	}
}
