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
            SceneKit.Ui();
        }
    }
}
