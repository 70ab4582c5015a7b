/*
 * Holds inspector lists of materials, callbacks and textures, plus nested types for per-material
 * scripts and a loader for single image files. Compress converts each listed texture to a
 * compressed format and uploads it; a null entry logs an error and the loop goes on. SpriteTexture
 * reads an image file into a compressed texture that can be set as a material's main texture.
 */
using MyDebuger;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
    public List<Material> Materials;
    public List<Action<Material>> Actions;

    public List<Texture2D> Textures;

    public PBRShader PbrShader;

    public bool Dynamic;

    public MaterialManager()
    { }

    void Start()
    {
    }

    private void Compress()
    {
        Debuger.Log("Com");
        for (int i = 0; i < Textures.Count; i++)
        {
            var texture = Textures[i];
            if (texture == null)
            {
                Debuger.LogError("!!!");
            }
            else
            {
                // Compress(true) requests high-quality compression. Apply(false, true) skips
                // mipmap updates and marks the texture no longer readable, which drops its CPU
                // copy, so it cannot be edited or compressed again afterwards.
                texture.Compress(true);
                texture.Apply(false, true);
                Debuger.Log("Compressed");
            }
        }
    }

    public class MaterialScript
    {
        public Material Material;
        public Action<Material> Start;
        public Action<Material> Update;
    }

    [Serializable]
    public class BlockShader : MaterialScript
    {
        public List<Vector2> Uv = new List<Vector2>();

        public BlockShader()
        {}

        public void UpdateUv(Material material)
        {
            for (int i = 0; i < Uv.Count; i++)
            {
                Vector2 v = Uv[i];
            }
        }
    }

    [Serializable]
    public class PBRShader : BlockShader
    {
        public List<Vector3> Pbr;
        public Texture2D pbrTex;
        public PBRShader()
        { }

        public void UpdatePbr(Material material)
        {
        }
    }

    /// <summary>
    /// 载入单张图片资源使用
    /// </summary>
    public class SpriteTexture
    {
        private readonly Texture2D tex;

        public SpriteTexture(string filePath)
        {
            byte[] fileData;

            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the file is fetched with WWW instead of File, and the empty loop
                // below busy-waits on the calling thread until isDone.
                var p = new WWW(filePath);
                while (!p.isDone) { }
                fileData = p.bytes;
                p.Dispose();
            }
            else
            {
                fileData = File.ReadAllBytes(filePath);
            }

            // The 2x2 size is temporary: LoadImage replaces both the size and the contents with
            // those of the decoded image.
            tex = new Texture2D(2, 2, TextureFormat.ARGB32, false) { anisoLevel = 0 };
            tex.LoadImage(fileData);

            tex.Compress(true);
            tex.Apply();
        }

        public void UpdateMatrialTex(Material material)
        {
            material.mainTexture = tex;
        }
    }
}
