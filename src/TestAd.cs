/*
 * Tints a button's children white while a video ad is ready and gray otherwise. It rechecks at
 * Start, five seconds after each click, and whenever the listener's loaded flag disagrees with the
 * last tint.
 */
using UnityEngine;

public class TestAd : MonoBehaviour {
  bool status = false;

	// Use this for initialization
	void Start () {
		CheckVideoBtns();
	}

  void OnClick() {
    SetBtnColor(false);
    // This call finds CheckVideoBtns by name, so renaming that method stops the delayed recheck.
    this.Invoke("CheckVideoBtns", 5);
    Debug.Log("Show Video Ad from btn");
    if (Platform.IsVideoReady.Invoke()) {
      Platform.ShowVideoAd.Invoke();
    }
  }

  public void VideoLoaded() {
    SetBtnColor(true);
  }

  public void CheckVideoBtns() {
    SetBtnColor(Platform.IsVideoReady.Invoke());
  }
  
  void SetBtnColor(bool ready)
  {
    status = ready;
    Color color = ready? Color.white: Color.gray;
    // Only direct children are tinted, each through the first of sprite, label or texture it has.
    foreach (Transform tf in this.transform) {
      UISprite sprite = tf.GetComponent<UISprite>();
      if (sprite) {
        sprite.color = color;
        continue;
      }
      UILabel label = tf.GetComponent<UILabel>();
      if (label) {
        label.color = color;
        continue;
      }
      UITexture tex = tf.GetComponent<UITexture>();
      if (tex) {
        tex.color = color;
      }
    }
  }
	// Update is called once per frame
	void Update () {
		if ((status==true && AndroidListener.VideoLoaded==false) || (status==false && AndroidListener.VideoLoaded==true)) {
      CheckVideoBtns();
    }
	}
}
