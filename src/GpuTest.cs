/*
 * Estimates how weak the device is as a level from 0 (strongest) to 4 and publishes it to
 * RenderManager.ComputeLevel and the "QualityLevel" pref. Start times one Decoder.Decode as a CPU
 * measure and, unless memory is under 300 or there is a single core, sets up an off-screen camera
 * target. Each Update renders that camera 30 times to load the GPU and folds the frame time into a
 * running mean. It then takes the maximum of the levels implied by core count, decode time,
 * memory, mean frame time and screen dpi. The level restarts at 0 every frame, but the mean keeps
 * accumulating.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class GpuTest : MonoBehaviour
{
    public WebpDecoder Decoder;
    private Camera testCamera;
    private RenderTexture texture;

    public UILabel Text;
    public Material GPUTest;
    private int _cpuSingleTime;
    /// <summary>
    /// Mean frame-time thresholds in seconds, checked from VeryLow down, e.g. a mean of 0.055 is at
    /// least Middle but below Low, giving level 2.
    /// </summary>
    public float VeryHigh = 0.018f;
    public float High = 0.030f;
    public float Middle = 0.050f;
    public float Low = 0.070f;
    public float VeryLow = 0.090f;
    public float avgTime;
    public int count = 0;
    public int level = 0;

    [DllImport("mc")]
    private static extern int CPUBenchmark();

    // Use this for initialization
    void Start()
    {
        var sw = Stopwatch.StartNew();
        Decoder.Decode();
        sw.Stop();
        // Decode time in milliseconds: above 1000 gives level 1, above 2000 level 2, above 4000
        // level 3.
        _cpuSingleTime = (int)sw.ElapsedMilliseconds;
        if (SystemInfo.systemMemorySize < 300 || SystemInfo.processorCount == 1)
        {
            // In this branch texture stays null, so Update skips its render loop.
            level = Mathf.Max(level, 4);
        }
        else
        {
            // Depth 0 means no depth buffer, and the disabled camera renders only through the
            // explicit Render calls in Update.
            texture = new RenderTexture(1024, 1024, 0);
            testCamera = GetComponent<Camera>();
            testCamera.targetTexture = texture;
            testCamera.enabled = false;
        }
    }

    void Update()
    {
        level = 0;
        if (texture != null)
        {
            // The 30 extra renders per frame add GPU load, which shows up in Time.deltaTime and so
            // in the mean.
            for (int i = 0; i < 30; i++)
            {
                testCamera.Render();
            }
        }
        GPUTest.SetFloat("Time", Time.timeSinceLevelLoad);
        if (count == 0)
        {
            avgTime = Time.deltaTime;
        }
        else
        {
            // Incremental mean, e.g. a mean of 0.04 over 3 frames plus a new delta of 0.08 gives
            // (0.12 + 0.08) / 4 = 0.05.
            avgTime = avgTime * count + Time.deltaTime;
            avgTime /= count + 1;
        }

        if (SystemInfo.processorCount == 4)
        {
            level = Mathf.Max(level, 2);
        }

        if (_cpuSingleTime > 4000)
        {
            level = Mathf.Max(level, 3);
        }
        else if (_cpuSingleTime > 2000)
        {
            level = Mathf.Max(level, 2);
        }
        else if (_cpuSingleTime > 1000)
        {
            level = Mathf.Max(level, 1);
        }

        // Memory size is in megabytes; 0 is treated as unknown and skips these checks.
        if (SystemInfo.systemMemorySize != 0)
        {
            if (SystemInfo.systemMemorySize < 300)
            {
                level = Mathf.Max(level, 4);
            }
            else if (SystemInfo.systemMemorySize < 700)
            {
                level = Mathf.Max(level, 3);
            }
            else if (SystemInfo.systemMemorySize < 1000)
            {
                level = Mathf.Max(level, 2);
            }
        }

        

        count++;
        if (avgTime >= VeryLow)
        {
            level = Mathf.Max(level, 4);
        }
        else if (avgTime >= Low)
        {
            level = Mathf.Max(level, 3);
        }
        else if (avgTime >= Middle)
        {
            level = Mathf.Max(level, 2);
        }
        else if (avgTime >= High)
        {
            level = Mathf.Max(level, 1);
        }
        else
        {
            level = Mathf.Max(level, 0);
        }

        // Screen.dpi reports 0 when unknown, which also falls below 200 and forces at least level
        // 3.
        if (Screen.dpi < 200)
        {
            level = Mathf.Max(level, 3);
        }

        RenderManager.ComputeLevel = level;
        if (Text != null)
        {
            Text.text = string.Format("{0}:{1} CPU:{2}", level, avgTime, _cpuSingleTime);
        }
        // Written every frame, so the stored value tracks the latest estimate.
        Pref.SetInt("QualityLevel", RenderManager.ComputeLevel);
    }

    void OnDestroy()
    {
        if (texture != null)
        {
            texture.DiscardContents();
            Destroy(texture);
        }
    }
}
