using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The game: the world, the player, the HUD and the panels, all under one root as the scripts
    /// look things up from YcBehaviour.Root. Each part of the game adds its objects in its own
    /// builder.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
            var root = SceneKit.Child(null, "Game");
            var ui = SceneKit.Ui(root);
            WorldObjects.Build(root, null, false);
            SceneKit.Add<SavingNotify>(ui.gameObject, "Saving").gameObject.AddComponent<UILabel>().text = "Saving...";
            var hud = SceneKit.Child(ui.gameObject, "GameMain");
            var panels = SceneKit.Child(ui.gameObject, "Panels");
            PlayerObjects.Build(root, hud);
            ItemObjects.Build(root, hud, panels);
            BuildingObjects.Build(root, hud, panels);
            AnimalObjects.Build(root, hud, panels);
            ShopObjects.Build(root, hud, panels);
            QuestObjects.Build(root, hud, panels);
            MapObjects.Build(root, hud, panels);
            PanelObjects.Build(root, hud, panels);
            DebugObjects.Build(root, hud, panels);
            TutorialObjects.Build(root, hud, panels);
        }
    }
}
