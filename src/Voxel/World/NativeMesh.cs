using System;
using System.Collections.Generic;
using UnityEngine;

namespace Voxel.World
{
    /// <summary>
    /// The models the native library may draw in a block's cell (plants, the projector shadow
    /// "touying01"). Init gives every mesh its model id, in list order; prefabs name models by id.
    /// </summary>
    public class NativeMesh : MonoBehaviour
    {
        [Serializable]
        public class MeshInfo
        {
            public string Name;
            public int Id;
        }

        [Serializable]
        public class MeshConfig
        {
            public List<MeshInfo> Mesh = new List<MeshInfo>();
        }

        public List<MeshConfig> Models = new List<MeshConfig>();

        public void Init()
        {
            int id = 0;
            foreach (MeshConfig config in Models)
            {
                foreach (MeshInfo info in config.Mesh)
                {
                    info.Id = id++;
                }
            }
        }
    }
}
