/*
 * Assembles the first-run tutorial on top of the shared builders. The guide world, player, item
 * and building objects come first; Build then hides parts of the HUD, fences the player in, and
 * fills each Guide task with the hints, targets and buttons it drives. Hints are labels under one
 * Steps object, and each stays hidden until its step shows it. Several tasks share the camera, the
 * player, the manager and one circle object. The last steps point at the building map found under
 * the root, so BuildingObjects must run before them.
 */
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The tutorial of a first run: the guide world, the player kept inside its bounds, the HUD the
    /// steps point at, and Guide with its six tasks, their hints, Skip, the final panel and the
    /// loading panel.
    /// </summary>
    public static class GuideScene
    {
        /// <summary>
        /// The Catalogue lists this as a level-1 decoration.
        /// </summary>
        const string Building = "Flowerbed";

        public static void Build()
        {
            var root = SceneKit.Child(null, "Game");
            var ui = SceneKit.Ui(root);
            var world = WorldObjects.Build(root, TextAsset.FromFile("guide.bytes"), true);
            // Its chunks are saved apart from the game's world.
            world.WorldName = "guide";
            var hud = SceneKit.Child(ui.gameObject, "GameMain");
            var panels = SceneKit.Child(ui.gameObject, "Panels");
            var player = PlayerObjects.Build(root, hud);
            ItemObjects.Build(root, hud, panels);
            BuildingObjects.Build(root, hud, panels);
            var manager = QuestObjects.Singletons(root);
            // The steps hold the view on a site four blocks away: the taps reach all of it.
            player.RaycastDist = 8;
            // These HUD objects must already exist, Bag coming from the item builder, or Find
            // returns null and this line throws.
            foreach (var name in new[] {"Run", "Fly", "Camera", "Bag"}) hud.transform.Find(name).gameObject.SetActive(false);

            var bounds = SceneKit.Child(root, "GuideBounds", typeof(BoxCollider)).GetComponent<BoxCollider>();
            bounds.isTrigger = true;
            bounds.center = new Vector3(24, 20, 24);
            // With center (24, 20, 24) and size (50, 40, 50), the fence spans x and z from -1 to
            // 49 and y from 0 to 40; the start point (24.5, 4, 24.5) lies near its middle.
            bounds.size = new Vector3(50, 40, 50);
            player.Info = new Actor.ActorInfo();
            player.Guides.GuideBounds = bounds;
            player.Guides.GuideBegin = new Vector3(24.5f, 4, 24.5f);

            var camera = root.GetComponentInChildren<PersonCamera>();
            var tips = SceneKit.Child(ui.gameObject, "Steps");
            var guide = SceneKit.Add<Guide>(root, "Guide");
            guide.LookAround = new Guide.LookAroundTask {Main = Hint(tips, "LookAroundHint", "Drag the screen to look around"), Camera = camera};

            var joystick = player.GetComponent<PlayerController>().Joystick.gameObject;
            var jump = hud.GetComponentInChildren<JumpButton>();
            var move = Hint(tips, "MoveHint", "Walk with the joystick");
            guide.Move = new Guide.MoveTask
            {
                Main = move, JumpMain = Hint(tips, "JumpHint", "Tap Jump"), Player = player, JumpButton = jump,
                Joystick = joystick, Hand = SceneKit.Sprite(move, "MoveHand", "hand").gameObject,
            };
            // Both controls start hidden; the move task holds them to show during its step.
            joystick.SetActive(false);
            jump.gameObject.SetActive(false);

            // The camera aims at the target's collider, on the top face of the block to tap.
            var target = SceneKit.Child(root, "BlockTarget", typeof(BoxCollider));
            target.GetComponent<BoxCollider>().isTrigger = true;
            target.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            // The result is a slab one unit square and 0.01 thick, centred half a unit above the
            // target's origin.
            target.GetComponent<BoxCollider>().size = new Vector3(1, 0.01f, 1);
            target.SetActive(false);
            guide.PlaceRemoveBlock = new Guide.PlaceRemoveBlockTask
            {
                World = world, Place = Hint(tips, "PlaceHint", "Tap the marked block to put a block on it"),
                Remove = Hint(tips, "RemoveHint", "Hold the new block to take it away"), Camera = camera, Player = player, Target = target,
            };

            var circle = SceneKit.Child(root, "Circle", typeof(SphereCollider));
            circle.GetComponent<SphereCollider>().isTrigger = true;
            // One hidden sphere trigger serves the build, quick finish and fast building steps.
            circle.SetActive(false);
            guide.FinishBuild = new Guide.FinishBuildingTask
            {
                Main = Hint(tips, "BuildHint", "Tap the marked block to build the " + Building), Manager = manager, Player = player, Camera = camera,
                Circle = circle, Building = Building, Position = new Vector3(22, 3, 30), FinishView = root.GetComponentInChildren<BuildingFinishView>(),
            };

            var display = hud.GetComponentInChildren<BuildingStateDisplay>();
            var quick = Hint(tips, "QuickFinishHint", "Tap Finish: this one is free");
            var tip = SceneKit.Label(quick, "FastBuildTip", "Gold finishes a building at once").gameObject;
            var black = SceneKit.Sprite(tip, "TipBlack", "black").gameObject;
            black.AddComponent<BoxCollider>();
            // A tap on the black backing reaches ClickBlack, which holds the guide.
            black.AddComponent<ClickBlack>().guide = guide;
            // This site sits at (28, 3, 30), six units along x from the build step's site at (22,
            // 3, 30).
            guide.QuickFinish = new Guide.QuickFinishTask
            {
                Main = quick, Manager = manager, Player = player, Camera = camera, Circle = circle, Building = Building,
                Position = new Vector3(28, 3, 30), BuildingState = display.gameObject, FastBuildTip = tip,
                FastBuildBtn = display.GetComponentInChildren<FinishBuildingButton>().gameObject,
                FastTap = SceneKit.Sprite(quick, "FastTap", "hand").gameObject, BlackBg = SceneKit.Sprite(quick, "BlackBg", "black").gameObject,
            };

            // The map and its FastBuild button come from BuildingObjects under this root.
            var map = root.GetComponentInChildren<BuildingMap>();
            var fast = map.GetComponentInChildren<FastBuildButton>();
            var fastHint = Hint(tips, "FastBuildHint", "Tap Buildings");
            guide.FastBuilding = new Guide.FastBuildingTask
            {
                Main = fastHint, Manager = manager, Player = player, Camera = camera, Circle = circle,
                BuildingButton = hud.transform.Find("Buildings").gameObject, BuildingPanel = panels.transform.Find("BuildingPanel").gameObject,
                BuildingMap = map.gameObject, FastBuild = fast, Text = fastHint.GetComponent<UILabel>(), Building = Building,
                SelectBuilding = "Choose the " + Building + " and tap Place", MoveBuild = "Move it with the joystick", QuickBuild = "Tap FastBuild: this one is free",
                Hand = Hidden(SceneKit.Sprite(map.gameObject, "MapHand", "hand").gameObject), Target = map.displayer.transform,
                BuildBar = fast.gameObject, BuildHand = SceneKit.Sprite(fast.gameObject, "BuildHand", "hand").gameObject, Position = new Vector3(24.5f, 4, 16.5f),
            };
            // The HUD's Buildings button stays hidden until the fast building step.
            guide.FastBuilding.BuildingButton.SetActive(false);
            // Put away on its first frame, the map shows the bar it hides while open: here not the
            // building button, which waits for its step.
            map.Bar = SceneKit.Child(hud, "MapBar");

            // Skip and the final Play button both call the guide's PlayGame.
            guide.Skip = SceneKit.Button(ui.gameObject, "Skip", guide, "PlayGame").gameObject;
            guide.Final = Hidden(SceneKit.Label(ui.gameObject, "Final", "Well done! Now build your own world.").gameObject);
            SceneKit.Button(guide.Final, "Play", guide, "PlayGame");
            guide.LoadingPanel = Hidden(SceneKit.Child(ui.gameObject, "LoadingPanel", typeof(UIPanel)));
            guide.Bar = SceneKit.Bar(guide.LoadingPanel, "Bar");
        }

        static GameObject Hint(GameObject parent, string name, string text)
        {
            // Every hint is a label that starts hidden.
            return Hidden(SceneKit.Label(parent, name, text).gameObject);
        }

        static GameObject Hidden(GameObject go)
        {
            // Returning its argument lets a call wrap the expression that makes the object.
            go.SetActive(false);
            return go;
        }
    }
}
