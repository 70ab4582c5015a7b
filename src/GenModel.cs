/*
 * Loads voxel tree models from text assets, rewrites their block ids, picks a base cell and
 * registers each model with the native "mc" library. Init first sends Global through
 * SetTreeGlobal. Then, for each Models entry, it stores the volume through NativeModel.AddModel
 * and passes the returned id, with the pair's weight and the center, to AddTreeModel. The handle
 * that AddTreeModel returns receives the curve keys. GenSurface.Init calls this Init as its last
 * step.
 */
using System;
using System.Runtime.InteropServices;
using Libs;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.Module.Building;

public class GenModel : YcBehaviour
{
    [DllImport("mc", EntryPoint = "SetTreeGlobal")]
    private static extern void SetTreeGlobal(float v);

    [DllImport("mc", EntryPoint = "AddTreeModel")]
    private static extern IntPtr AddTreeModel(int id, int weight, Vector3i center);

    [Serializable]
    public class ModelConfig
    {
        public TextAsset ModelFile;
        [HideInInspector] public int[] Length;
        [HideInInspector] public byte[,,] Model;
        public int Id;
        /// <summary>
        /// The default curve is zero at times 0 and 3 and rises to one at 16. Every key, tangents
        /// included, is copied into the native tree curve.
        /// </summary>
        public AnimationCurve Curve = new AnimationCurve(new Keyframe(0F, 0F), new Keyframe(3F, 0F), new Keyframe(16, 1F));

        /// <summary>
        /// Each entry maps a block id found in the loaded model to the value written in its place.
        /// </summary>
        public Replace[] ReplaceList = new[]
        {
            new Replace() {id = 229, value = 5},
            new Replace() {id = 59, value = 2},
        };

        /// <summary>
        /// A negative x marks the center as unset, so Init takes one from the model's bottom layer.
        /// </summary>
        public Vector3i Center = new Vector3i(-1, -1, -1);

        [Serializable]
        public class Replace
        {
            public int id;
            public int value;
        }
    }
    [Serializable]
    public class ModelPair
    {
        public ModelConfig Key;

        /// <summary>
        /// Sent to AddTreeModel as this model's weight.
        /// </summary>
        public int Value = 1;
    }

    /// <summary>
    /// Init reads Key and ModelFile of every slot, so each entry must be filled in.
    /// </summary>
    public ModelPair[] Models = new ModelPair[8];

    public float Global = 0.8f;

    public void Init()
    {
        SetTreeGlobal(Global);
        for (int i = 0; i < Models.Length; i++)
        {
            var pair = Models[i];
            var config = pair.Key;
            config.Model = VoxUtils.LoadVolume(config.ModelFile.bytes);
            config.Length = new[]
            {
                config.Model.GetLength(0),
                config.Model.GetLength(1),
                config.Model.GetLength(2),
            };
            for (int x = 0; x < config.Model.GetLength(0); x++)
            {
                for (int y = 0; y < config.Model.GetLength(1); y++)
                {
                    for (int z = 0; z < config.Model.GetLength(2); z++)
                    {
                        // Array.Find returns the first matching entry, so when ids are duplicated
                        // the earlier entry wins.
                        var replace = Array.Find(config.ReplaceList, entry => entry.id == config.Model[x, y, z]);
                        if (replace != null)
                        {
                            config.Model[x, y, z] = (byte) replace.value;
                        }
                    }
                }
            }
            if (config.Center.x < 0)
            {
                // The scan overwrites Center on each hit, so the last non-empty bottom cell in
                // x-then-z order wins. For example, filled cells at (1,0,2) and (3,0,0) give
                // (3,0,0). An empty bottom layer leaves (-1,-1,-1).
                for (int x = 0; x < config.Model.GetLength(0); x++)
                {
                    for (int z = 0; z < config.Model.GetLength(2); z++)
                    {
                        if (config.Model[x, 0, z] != 0)
                        {
                            config.Center = new Vector3i(x, 0, z);
                        }
                    }
                }
            }
            // Id is replaced with the id from native registration, so any value set in the
            // inspector is not used.
            config.Id = NativeModel.AddModel(config.Model);
            var t = AddTreeModel(config.Id, pair.Value, config.Center);
            foreach (var key in config.Curve.keys)
            {
                Dll.Instance.AddCurveKey(t, key.time, key.value, key.inTangent, key.outTangent);
            }
        }
    }
}
