/*
 * Fills a stats label with frame rate and frame time sampled over a fixed interval, the render
 * quality level, screen resolution, device info, and the count of visible mesh renderers and their
 * vertices. The Fps coroutine runs only while the component is enabled. Update refreshes the
 * renderer counts every fifth frame, and the coroutine prints them.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

public class FPSDisplay : YcBehaviour {

    public float frequency = 0.5f;
    public int FramesPerSec { get; protected set; }
    UILabel label;


    protected override void Awake() {
        base.Awake();

        label = this.GetComponent<UILabel>();
    }

    private void OnEnable() {
        StartCoroutine("Fps");
    }

    private void OnDisable() {
        StopCoroutine("Fps");
    }

    [MonoBean]
    RenderManager manager;
    int skip;
    int _drawcall;
    int _vertexCount;
    private void Update() {
        skip++;
        // Limits the hierarchy scan to every fifth frame; the counts are reset before each scan.
        if (skip % 5 == 0) {
            _drawcall = 0;
            _vertexCount = 0;
            // Walks every MeshRenderer under the root; each visible one adds one to the count and
            // its mesh vertices to the total.
            foreach (var meshRenderer in transform.root.GetComponentsInChildren<MeshRenderer>()) {
                if (meshRenderer.isVisible) {
                    _drawcall++;
                    _vertexCount += meshRenderer.GetComponent<MeshFilter>().mesh.vertexCount;
                }
            }
        }
    }

    /// <summary>
    /// Each pass measures real elapsed time and frames rendered across one wait; for example, 30
    /// frames in 0.5 s give 60 FPS and 16.67 ms per frame.
    /// </summary>
    private System.Collections.IEnumerator Fps() {
        for (; ;) {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            // The second format skips index 3, so the fill rate is not printed and Renderer shows
            // the visible renderer count.
            label.text = string.Format("Level: {0}, Frame: {1:##.00}ms, FPS: {2} | {3}:{4}\n", RenderManager.QualityLevel, (timeSpan*1000.0f) / frameCount, FramesPerSec, Screen.currentResolution.width, Screen.currentResolution.height) +
                string.Format("CPU:{0}, Core{1} GPU:{2} \n MEM:{4}MB\nDpi:{5}\nRenderer:{6} Vertex:{7}", SystemInfo.processorType, SystemInfo.processorCount, SystemInfo.graphicsDeviceName, SystemInfo.graphicsPixelFillrate, SystemInfo.systemMemorySize, Screen.dpi, _drawcall, _vertexCount);
        }
    }
}
