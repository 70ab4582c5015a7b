using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The game: the world, the player, the HUD and the panels.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            var ui = SceneKit.Ui();
            WorldObjects.Build(null, false);
            SceneKit.Add<SavingNotify>(ui.gameObject, "Saving").gameObject.AddComponent<UILabel>().text = "Saving...";
        }
    }
}
