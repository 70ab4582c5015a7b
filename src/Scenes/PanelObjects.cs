using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The panel manager, the back button, settings and the small screens.
    /// </summary>
    public static class PanelObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
