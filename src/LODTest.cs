/*
 * When Test is set, steps the render quality level up by one every 60 frames and wraps it at
 * RenderManager.MaxQualityLevel.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

public class LODTest : YcBehaviour {
    [MonoBean]
    RenderManager manager;
    public int Level;
    public bool Test = true;

    public void Update() {
        if (!Test)
            return;

        if (Time.frameCount % 60 == 0) {
            Level++;
            // With a max of 3 and Level starting at 0, the levels run 1, 2, 0, 1.
            Level %= RenderManager.MaxQualityLevel;
            RenderManager.QualityLevel = Level;
        }
    }
}
