/*
 * On click, sets the guide's QuickFinish hideTip flag to true.
 */
using UnityEngine;

public class ClickBlack : MonoBehaviour {
    public Guide guide;
    void OnClick() {
        guide.QuickFinish.hideTip = true;
    }
}
