/*
 * Pushes its panel onto PanelBack's stack when enabled and removes it when disabled.
 */
using UnityEngine;

public class PanelCloseRegister : MonoBehaviour 
{

	void OnEnable()
	{
		PanelBack.Panels.Push(gameObject);
	}

	void OnDisable()
	{
		PanelBack.Clean(gameObject);
	}
}
