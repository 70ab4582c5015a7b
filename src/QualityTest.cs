/*
 * Measures the device while a short scene runs. Each frame it renders the test camera 30 times
 * when a texture is set and feeds the frame time into a running average. It then raises level from
 * core count, a CPU timing value, memory size, average frame time and screen DPI. Slower frames,
 * less memory and lower DPI give higher values. Half a second after Start, a coroutine applies
 * RenderManager's computed level and loads the "begin" scene.
 */
using UnityEngine;
using System.Collections;

public class QualityTest : MonoBehaviour {
    public float VeryHigh = 0.018f;
    public float High = 0.03f;
    public float Middle = 0.05f;
    public float Low = 0.07f;
    public float VeryLow = 0.09f;
    
    Camera testCamera;
    RenderTexture texture;
    public Material GPUTest;
    public float avgTime;
    public int count;
    public int level;
    private int _cpuSingleTime = 0;

    void Start () {
        StartCoroutine (SetQualityLevel ());
    }

    IEnumerator SetQualityLevel () {
        yield return new WaitForSeconds (0.5f);

        RenderManager.ShaderAndModel (RenderManager.ComputeLevel);

        Application.LoadLevel ("begin");
    }
	
    void Update () {
        // Recomputed from zero each frame. Every check below only raises the value through
        // Mathf.Max, so the result is the highest band any check reaches.
        level = 0;
        if (texture != null) {
            for (int i = 0; i < 30; i++) {
                testCamera.Render ();
            }
        }
        GPUTest.SetFloat ("Time", Time.timeSinceLevelLoad);
        if (count == 0) {
            avgTime = Time.deltaTime;
        } else {
            // Incremental mean: an average of 0.02 over 4 frames plus a new 0.03 gives (0.02 * 4 +
            // 0.03) / 5 = 0.022.
            avgTime = avgTime * count + Time.deltaTime;
            avgTime /= (count + 1);
        }
        if (SystemInfo.processorCount == 4) {
            level = Mathf.Max(level, 2);
        }
        if (_cpuSingleTime > 4000) {
            level = Mathf.Max(level, 3);
        } else if (_cpuSingleTime > 2000) {
            level = Mathf.Max(level, 2);
        } else if (_cpuSingleTime > 1000) {
            level = Mathf.Max(level, 1);
        }
        // A reported memory size of 0 skips the memory checks instead of falling into the lowest
        // band.
        if (SystemInfo.systemMemorySize != 0) {
            if (SystemInfo.systemMemorySize < 300) {
                level = Mathf.Max(level, 4);
            } else if (SystemInfo.systemMemorySize < 700) {
                level = Mathf.Max(level, 3);
            } else if (SystemInfo.systemMemorySize < 1000) {
                level = Mathf.Max(level, 2);
            }
        }

        count++;
        // Thresholds are checked from VeryLow downward, so the first match is the slowest band;
        // for example, an average of 0.06 passes Middle (0.05) but not Low (0.07) and gives at
        // least 2.
        if (avgTime >= VeryLow) {
            level = Mathf.Max (level, 4);
        } else if (avgTime >= Low) {
            level = Mathf.Max (level, 3);
        } else if (avgTime >= Middle) {
            level = Mathf.Max (level, 2);
        } else if (avgTime >= High) {
            level = Mathf.Max (level, 1);
        } else {
            level = Mathf.Max (level, 0);
        }
		
        if (Screen.dpi < 200) {
            level = Mathf.Max(level, 3);
        }
    }
}
