using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The blocks and items: the cursor, the hold indicator, the hotbar, the bag and its dialogs.
    /// </summary>
    public static class ItemObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
