/*
 * Decodes compressed image bytes into textures through a native library. The first instance to
 * wake sets a static flag and survives scene loads. If AutoDecode is on, it decodes each listed
 * material's raw data into that material's main texture; later instances do nothing. Other
 * components also call the static Decode.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class WebpDecoder : MonoBehaviour {
    public static bool Finished = false;
    public bool AutoDecode = true;
    public CompressedMatrial[] Matrials;
    void Awake() {
        if (Finished)
            return;
        Finished = true;
        DontDestroyOnLoad(gameObject);
        if (AutoDecode)
            Decode();
    }
    
    [System.Serializable]
    public class CompressedMatrial {
        public bool Mipmap;
        public bool Writeable;
        public TextAsset RawData;
        public Material Matrial;
        public string TextureName;
    }
    class NativeMethod {
        [DllImportAttribute ("mc", EntryPoint = "GetImageSize")]
        public static extern void GetImageSize (byte[] data, int size, ref int width, ref int height);

        [DllImportAttribute ("mc", EntryPoint = "GetImage")]
        public static extern void GetImage (byte[] data, int len, System.IntPtr output);
    }

    public void Decode() {
        for (int i = 0; i < Matrials.Length; i++) {
            var c = Matrials[i];
            // Only entries with no TextureName are decoded.
            if (string.IsNullOrEmpty(c.TextureName))
                c.Matrial.mainTexture = Decode(c.RawData.bytes, c.Mipmap, c.Writeable);
        }
    }

    public static UnityEngine.Texture2D Decode(byte[] data, bool mipmap, bool writeable) {
        int w = 0;
        int h = 0;
        // The size is queried first so the managed buffer can hold w*h colours; pinning stops the
        // array from moving while native code writes into it.
        WebpDecoder.NativeMethod.GetImageSize(data, data.Length, ref w, ref h);
        var output = new UnityEngine.Color[w * h];
        var pinned = GCHandle.Alloc(output, GCHandleType.Pinned);
        WebpDecoder.NativeMethod.GetImage(data, data.Length, pinned.AddrOfPinnedObject());
        pinned.Free();
        var t = new UnityEngine.Texture2D(w, h, TextureFormat.ARGB32, mipmap);
        t.SetPixels(output);
        // When writeable is false, the CPU copy is released after upload, so the texture cannot be
        // read or changed from script.
        t.Apply(mipmap, !writeable);

        return t;
    }

    void Update() {
    }
}
