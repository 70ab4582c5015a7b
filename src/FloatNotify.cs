/*
 * Shows a text notice by activating its object, then hides it once duration seconds have passed.
 */
using UnityEngine;

public class FloatNotify : SingletonScript<FloatNotify> {
    public float duration;
    public UILabel fotifyContext;
    /// <summary>
    /// Starts at 100, so for any duration under 100 the first Update on an already active object
    /// hides it.
    /// </summary>
    private float time = 100;

    public void ShowNotify(string context) {
        fotifyContext.text = context;
        gameObject.SetActiveRecursively(true);
        time = 0;
    }
	
    void Update() {
        time += Time.deltaTime;
        if (time > duration && gameObject.active) {
            gameObject.SetActiveRecursively(false);
        }
    }
}
