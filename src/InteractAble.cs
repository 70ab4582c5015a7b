/*
 * Holds select, click and hold callbacks; ClickAction returning false stops further hits.
 */
using UnityEngine;
using System;

public class InteractAble : MonoBehaviour {

	public Func<GameObject, int, bool> SelectAction;
	public Func<GameObject, int, bool> ClickAction ;
	public Func<GameObject, int, bool> HoldAction;
}
