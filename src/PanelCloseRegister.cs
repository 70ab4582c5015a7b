using UnityEngine;

public class PanelCloseRegister : MonoBehaviour 
{

	void OnEnable()
	{
		// Each enable pushes again, so a panel opened twice is on the stack twice.
		PanelBack.Panels.Push(gameObject);
	}

	void OnDisable()
	{
		PanelBack.Clean(gameObject);
	}
}
