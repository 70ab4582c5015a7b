using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The animals and villagers: their pools and prefabs.
    /// </summary>
    public static class AnimalObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
