/*
 * Hides the loading object once duration seconds (3 by default) have passed since Start or the
 * last ShowLoading call.
 */
using UnityEngine;

public class GameLoading : MonoBehaviour {
    private float time;
    public float duration = 3;

	void Start () {
        ShowLoading();
	}
	
    public void ShowLoading() {
        time = 0;
    }
    
	void Update () {
        time += Time.deltaTime;
        if (time >= duration) {
            gameObject.SetActiveRecursively(false);
        }
	}
}
