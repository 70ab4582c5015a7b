/*
 * Decodes the assigned asset into a texture for the attached UITexture on wake, then detaches and
 * destroys that texture on destroy.
 */
using UnityEngine;

public class WebpTexture : MonoBehaviour {
    public TextAsset Webp;
    Texture2D _texutre;
	void Awake () {
        _texutre = WebpDecoder.Decode(Webp.bytes, false, false);
        GetComponent<UITexture>().mainTexture = _texutre;
	}
	
    void OnDestroy() {
        GetComponent<UITexture>().mainTexture = null;
        Destroy(_texutre);
    }
}
