using UnityEngine;

/// <summary>
/// 让相机看着目标
/// 保持相机在水平方向相对固定
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraLookAt : MonoBehaviour
{
	Vector3 _direct;//摄像机与目标的相对方向
	public UnityEngine.Transform Target;
	float height;//摄像机的高度
	public bool FixedHeight;
	/// <summary>
	/// Offset and height are taken once, so Target must be set before Awake.
	/// </summary>
	void Awake()
	{
		//initialize the distance and height of camera
		_direct = transform.position - Target.position;
		height = transform.position.y;
	}

	/// <summary>
	/// Keeps the starting offset to the target. With FixedHeight, y stays at the starting height.
	/// </summary>
	void Update()
	{
		Vector3 pos = _direct + Target.position;
		if (FixedHeight)
		{
			//set the height fixed
			pos.y = height;
		}
		//update the position
		transform.position = pos;
	}
}
