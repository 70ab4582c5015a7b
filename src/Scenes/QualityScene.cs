/*
 * Builds the first scene: one material from the GPUTest shader goes to both QualityTest and the
 * GpuTest probe, which also gets an empty WebpDecoder and a blank label.
 */
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The first scene: the device probe sets the quality level, then loads "begin".
    /// </summary>
    public static class QualityScene
    {
        public static void Build()
        {
            var ui = SceneKit.Ui();
            var material = new Material(Shader.Find("GPUTest"));
            SceneKit.Add<QualityTest>(null, "QualityTest").GPUTest = material;
            var decoder = SceneKit.Add<WebpDecoder>(null, "WebpDecoder");
            decoder.Matrials = new WebpDecoder.CompressedMatrial[0];
            // Child creates this object with a Camera and outside the UI root, so the probe has a
            // camera of its own.
            var probe = SceneKit.Child(null, "GpuTest", typeof(Camera)).AddComponent<GpuTest>();
            probe.Decoder = decoder;
            probe.GPUTest = material;
            probe.Text = SceneKit.Label(ui.gameObject, "Quality", "");
        }
    }
}
