using UnityEngine;

namespace Voxel.World.Manager
{
    /// <summary>
    /// Base of the scene's PhysicManager; it adds nothing to MonoBehaviour.
    /// </summary>
    public class SPhysicManager : MonoBehaviour
    {
    }
}
