using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The map: its panel, its camera rig and the HUD button that opens it.
    /// </summary>
    public static class MapObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
