using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// Progress and shop: the HUD counters, the shop and the level-up dialog.
    /// </summary>
    public static class ShopObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
