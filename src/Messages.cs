using UnityEngine;

/// <summary>
/// Has no behaviour beyond holding the shared static counter.
/// </summary>
public class Messages : MonoBehaviour {
  public static int a=0;
  // Use this for initialization
  void Start ()
  {
  }
	
	// Update is called once per frame
	void Update () {
	
	}
}
