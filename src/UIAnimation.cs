/*
 * While the attached animation plays, marks this object's NGUI panel dirty each frame, or its
 * widget if it has no panel, so animated values get redrawn.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class UIAnimation : MonoBehaviour {

    Animation _animation;
    UIWidget _widget;
    UIPanel _panel;
	void Start () {
        _animation = GetComponent<Animation>();
        _panel = GetComponent<UIPanel>();
        _widget = GetComponent<UIWidget>();
	}
	
	// Update is called once per frame
	void Update () {
        if (_animation.isPlaying) {
            if (_panel != null) {
                _panel.SetDirty();
            } else if (_widget != null) {
                _widget.SetDirty();
            }
        }
    }
}
