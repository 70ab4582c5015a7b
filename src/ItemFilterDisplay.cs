/*
 * Copies each ItemFilter change onto this object's label, subscribing at start and unsubscribing
 * on destroy.
 */
using UnityEngine;

public class ItemFilterDisplay : MonoBehaviour 
{
	void Start()
	{
		ItemFilter.OnFilterChanged += SetText;
	}

	void SetText(string str)
	{
		GetComponent<UILabel>().text = str;
	}

	void OnDestroy()
	{
		ItemFilter.OnFilterChanged -= SetText;
	}
}
