/*
 * Sets this camera to redraw what Target sees with a replacement shader, at scale times Target's
 * orthographic size, and syncs again whenever Target's viewport rect changes.
 */
using UnityEngine;

public class Outline : MonoBehaviour 
{
	public float scale;
	public Shader OutlineShader;
	public Camera Target;

	Material _material;
	Camera _camera;

	void Start()
	{
		_camera = GetComponent<Camera>();
		_camera.cullingMask = Target.cullingMask;
		_camera.orthographicSize = scale * Target.orthographicSize;
	}

	void Update()
	{
		_camera.SetReplacementShader(OutlineShader, string.Empty);
		if (_camera.rect!=Target.rect)
		{
			_camera.rect = Target.rect;
			_camera.orthographicSize = scale * Target.orthographicSize;
		}
	}
}
