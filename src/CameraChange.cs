/*
 * Toggles the person camera's FirstPerson flag each time the attached button is clicked.
 */
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class CameraChange : YcBehaviour
{
	UIButton button;
	[MonoBean]
	PersonCamera _camera;
	public void Start()
	{
		button = GetComponent<UIButton>();
		button.onClick.Add(new EventDelegate(() =>
		{
			_camera.FirstPerson = !_camera.FirstPerson;
		}));
	}
}
