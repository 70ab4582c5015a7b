using UnityEngine;

/// <summary>
/// Copies only the target's yaw, keeping this object upright.
/// </summary>
public class PersonDisplay : MonoBehaviour
{
  // Use this for initialization
  public GameObject Target;
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    Vector3 rot = Target.transform.localRotation.eulerAngles;
    this.transform.localRotation = Quaternion.Euler(0, rot.y, 0);
  }
}
