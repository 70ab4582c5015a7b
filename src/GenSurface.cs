/*
 * Pushes the terrain generator settings into the native library. The keys of CurveA and CurveB go
 * into generator curves 0 and 1, and F1 and F2 go into noise slots 0 and 1. GenModel then
 * registers the tree models. GenerateWorld is reset to null first.
 */
using System;
using System.Collections.Generic;
using MyDebuger;
using UnityEngine;
using Libs;
using Voxel;
using Voxel.Math;
using Random = UnityEngine.Random;

public class GenSurface : YcBehaviour
{
    public static DllLoader.Generator GenerateWorld;

    public GenModel GenModel;
   
    public List<GameObject> Biome;
    public DllLoader.GenerateBiome GenerateBiome;
    public float F1;
    public float F2;
    public float F3;
    public AnimationCurve CurveA;
    public AnimationCurve CurveB;

    private DllLoader.GenerateBiomeBegin biomeBegin;



    public void Init()
    {
        GenerateWorld = null;
        var ptr = Dll.Instance.GetGeneratorCurve(0);
        foreach (var key in CurveA.keys)
        {
            Dll.Instance.AddCurveKey(ptr, key.time, key.value, key.inTangent, key.outTangent);
        }
        ptr = Dll.Instance.GetGeneratorCurve(1);
        foreach (var key in CurveB.keys)
        {
            Dll.Instance.AddCurveKey(ptr, key.time, key.value, key.inTangent, key.outTangent);
        }
        Dll.Instance.SetGeneratorNoise(0, F1);
        Dll.Instance.SetGeneratorNoise(1, F2);
        GenModel.Init();
    }
}
