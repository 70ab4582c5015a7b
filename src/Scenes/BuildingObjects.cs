using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The buildings: the building panel, placement, the site HUD and the finish view.
    /// </summary>
    public static class BuildingObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
