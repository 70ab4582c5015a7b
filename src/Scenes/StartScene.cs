using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The loading screen between the title and the game.
    /// </summary>
    public static class StartScene
    {
        public static void Build()
        {
            var ui = SceneKit.Ui();
            SceneKit.Label(ui.gameObject, "Loading", "Loading...");
            SceneKit.Add<Loading>(ui.gameObject, "Loader").Level = "game";
        }
    }
}
