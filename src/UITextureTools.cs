/*
 * Detaches and restores material main textures: Release clears each material's texture where a
 * stored one exists, and Edit assigns the stored texture back.
 */
using UnityEngine;

public class UITextureTools : MonoBehaviour {

    public void Release() {
        foreach (var info in Infos) {
            if (info.MainTex != null)
                info.Material.mainTexture = null;
        }
    }
    public void Edit() {
        foreach (var info in Infos) {
            // Unlike Release, this assigns even when MainTex is null, which clears the material's
            // texture.
            info.Material.mainTexture = info.MainTex;
        }
    }
    [System.Serializable]
    public class MatrialInfo {
        public Material Material;
        public Texture2D MainTex;
    }

    public MatrialInfo[] Infos;
}
