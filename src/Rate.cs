/*
 * Wires a rating prompt. Both buttons set the Rate preference to 1 and hide the panel, and the
 * rate button also calls the platform hook if it is set. A nonzero Rate deactivates this object in
 * Awake.
 */
using System.Collections;
using Libs;
using UnityEngine;

public class Rate : MonoBehaviour
{
	public UIButton Button;
	public UIButton Close;

	public GameObject Panel;

	private void Awake()
	{
		if (Pref.GetInt("Rate",0)!=0)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	IEnumerator Start()
	{
		Button.onClick.Add(new EventDelegate(() =>
		{
			Platform.Init();
			Pref.SetInt("Rate", 1);
			if (Platform.Rate!=null)
			{
				Platform.Rate();
			}
			Panel.SetActiveRecursively(false);
		}));

		Close.onClick.Add(new EventDelegate(() =>
		{
			Panel.SetActiveRecursively(false);
			Pref.SetInt("Rate", 1);
		}));
		
		gameObject.SetActiveRecursively(false);
		yield return null;
	}
}
