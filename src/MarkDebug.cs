/*
 * On start, keeps each listed object alive across scene loads.
 */
using UnityEngine;

public class MarkDebug : MonoBehaviour {

    public GameObject[] DontDestroy;
	// Use this for initialization
	void Start () {
        foreach (var go in DontDestroy) {
            DontDestroyOnLoad(go);
        }
	}
}
