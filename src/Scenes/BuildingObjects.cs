/*
 * Wires the building feature into the game scene. Build looks up the BuildingManager and Player
 * that earlier builders placed under the root, hands the manager's catalogue to a Buildings
 * component, fits out the manager's hint cell, and then assembles the building panel. The panel's
 * catalogue grid spawns Node prefabs, its detail view shows a Model of the chosen blueprint, and
 * its Place button holds the manager and the player. Placement, Site and FinishView then add the
 * placement map, the site HUD and the finish view; the HUD's Buildings button goes to Placement as
 * the bar the map hides.
 */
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
            // The manager and player must already exist under the root, so this builder runs after
            // the world and player builders; if either is missing, the next lines throw a null
            // reference.
            var manager = root.GetComponentInChildren<BuildingManager>();
            var player = root.GetComponentInChildren<Player>();
            var buildings = SceneKit.Add<Buildings>(root, "BuildingCatalogue");
            // The catalogue component receives the manager's repertory and building list.
            buildings.Repertory = manager.Repertory;
            buildings.BuildingList = manager.BuildingList;

            // The hint marks the next cell of the nearest site; a tap on it fills that cell.
            var hint = manager.Hint;
            hint.layer = LayerMask.NameToLayer("Building");
            var box = hint.AddComponent<BoxCollider>();
            // A side of 1.01 makes the trigger slightly larger than a unit block, so it encloses
            // the whole cell it marks.
            box.size = Vector3.one * 1.01f;
            box.isTrigger = true;
            hint.AddComponent<MeshFilter>();
            hint.AddComponent<MeshRenderer>();
            hint.AddComponent<BuildingBlock>();

            var panel = SceneKit.Child(panels, "BuildingPanel", typeof(UIPanel));
            panel.AddComponent<BuildingPanel>();
            // The filter names are ALL plus the two building types used in the Catalogue, House
            // and Decoration.
            foreach (var name in new[] {"ALL", "House", "Decoration"})
            {
                var filter = SceneKit.Button(panel, "Filter-" + name).gameObject.AddComponent<BuildingFilter>();
                filter.FilterName = name;
                filter.Mark = SceneKit.Sprite(filter.gameObject, "Mark", "tab_selected");
            }
            var scroll = SceneKit.Add<UIScrollView>(panel, "Scroll");
            var grid = SceneKit.Child(scroll.gameObject, "Grid", typeof(UITable)).AddComponent<BuildingGrid>();
            grid.ScrollView = scroll;
            // Node builds the cell prefab that the grid spawns for each catalogue entry.
            grid.prefab = Node();

            var detail = SceneKit.Add<BuildingDetail>(panel, "BuildingDetail");
            detail.Displayer = Model(detail.gameObject);
            var cubes = SceneKit.Child(detail.gameObject, "Cubes", typeof(UIGrid)).AddComponent<CubeGrid>();
            cubes.Displayer = detail.Displayer;
            // The displayer and the cube grid each hold a reference to the other.
            detail.Displayer.Grid = cubes;
            detail.Name = SceneKit.Label(detail.gameObject, "Name", "");
            detail.Coins = SceneKit.Label(detail.gameObject, "Coins", "");
            detail.Blocks = SceneKit.Label(detail.gameObject, "Blocks", "");
            detail.Exp = SceneKit.Label(detail.gameObject, "Exp", "");
            detail.View = SceneKit.Sprite(detail.gameObject, "View", "");
            detail.ModelCamera = SceneKit.Child(detail.gameObject, "ModelCamera", typeof(Camera));
            detail.Lock = SceneKit.Sprite(detail.gameObject, "Locked", "lock").gameObject;
            detail.UnlockMessage = SceneKit.Label(detail.Lock, "UnlockMessage", "");
            detail.Unlock = SceneKit.Child(detail.gameObject, "Unlocked");
            var place = SceneKit.Button(detail.Unlock, "Place");
            detail.Build = place;
            // Place gets the player and manager found above, plus labels for its gold, gem and
            // free prices.
            detail.BuildButton = place.gameObject.AddComponent<BuildingButton>();
            detail.BuildButton._player = player;
            detail.BuildButton._manager = manager;
            detail.BuildButton.Gold = SceneKit.Label(place.gameObject, "Gold", "");
            detail.BuildButton.Gem = SceneKit.Label(place.gameObject, "Gem", "");
            detail.BuildButton.Free = SceneKit.Label(place.gameObject, "Free", "FREE").gameObject;
            SceneKit.Button(panel, "CloseBuildings").gameObject.AddComponent<CloseButton>().Parent = panel;
            // The panel starts hidden; the HUD's Buildings button added below shows it.
            panel.SetActive(false);

            var open = SceneKit.Button(hud, "Buildings");
            open.gameObject.AddComponent<ShowButton>().Object = panel;
            var badge = open.gameObject.AddComponent<BuildingPanelButton>();
            badge.Red = SceneKit.Sprite(open.gameObject, "Red", "red").gameObject;
            // Num sits under the Red sprite, so hiding Red also hides the count.
            badge.Num = SceneKit.Label(badge.Red, "Num", "");

            Placement(panels, open.gameObject);
            Site(hud);
            FinishView(panels);
        }

        /// <summary>
        /// The catalogue cell, named for its building when the grid fills it.
        /// </summary>
        static GameObject Node()
        {
            // Both the guide and the game scene run this builder. Removing any loader already
            // under this name makes the lookup below return the one present after this node is
            // made, not one left by an earlier build.
            PrefabLoader.Loaders.Remove("BuildingNode2");
            var node = SceneKit.Child(null, "BuildingNode2", typeof(BoxCollider), typeof(UISprite), typeof(UIButton));
            var script = node.AddComponent<BuildingNode>();
            var load = PrefabLoader.Loaders["BuildingNode2"];
            // The wrapper runs that loader and then renames the spawned object to the name it was
            // loaded with, which is how each cell ends up named for its building.
            PrefabLoader.SetLoader("BuildingNode2", (obj, name) => { load(obj, name); obj.name = name; });
            script.Displayer = node.GetComponent<UISprite>();
            script.Title = SceneKit.Label(node, "Title", "");
            script.Level = SceneKit.Label(node, "Level", "");
            script.BuildingCount = SceneKit.Label(node, "Count", "");
            script.Gain = SceneKit.Label(node, "Gain", "");
            script.LockMark = SceneKit.Sprite(node, "Lock", "lock").gameObject;
            script.NewMark = SceneKit.Sprite(node, "New", "new").gameObject;
            script.Select = SceneKit.Sprite(node, "Select", "selected").gameObject;
            script.ViewButton = node.AddComponent<ViewBuildingButton>();
            Engine.MakePrefab(node);
            return node;
        }

        /// <summary>
        /// A 3-D view of a blueprint, fitted into its frame.
        /// </summary>
        static BuildingDisplayer Model(GameObject parent)
        {
            var model = SceneKit.Child(parent, "Model", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<BuildingDisplayer>();
            // ModelFrame is a sibling of Model under the same parent; its box gives the space the
            // model is fitted into.
            model.Bounds = SceneKit.Child(parent, "ModelFrame", typeof(BoxCollider)).GetComponent<BoxCollider>();
            model.Bounds.isTrigger = true;
            return model;
        }

        /// <summary>
        /// The placement panel: the ghost on the world, its area, joystick and buttons; the HUD's
        /// building button hides while it is open.
        /// </summary>
        static void Placement(GameObject panels, GameObject bar)
        {
            var panel = SceneKit.Child(panels, "BuildingMap", typeof(UIPanel));
            var map = panel.AddComponent<BuildingMap>();
            map.Speed = 0.5f;
            map.Bar = bar;
            map.Bounds = SceneKit.Child(panel, "Area", typeof(BoxCollider)).GetComponent<BoxCollider>();
            map.Bounds.isTrigger = true;
            // The area box is 64 wide, 256 high and 64 deep.
            map.Bounds.size = new Vector3(64, 256, 64);

            var ghost = SceneKit.Child(panel, "Ghost", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
            ghost.GetComponent<BoxCollider>().isTrigger = true;
            ghost.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Ghost"));
            map.displayer = ghost.AddComponent<MapBuildingDisplayer>();
            map.displayer.RightColor = Color.green;
            map.displayer.WrongColor = Color.red;
            // GhostCenter is a child of the panel, not of the ghost, so it does not follow the
            // ghost's transform.
            map.displayer.Center = SceneKit.Child(panel, "GhostCenter").transform;

            map.Joystick = SceneKit.Joystick(panel, "BuildingJoystick");

            SceneKit.Button(panel, "Rotate").gameObject.AddComponent<BuildRotateButton>();
            SceneKit.Button(panel, "Build").gameObject.AddComponent<BuildButton>();
            var fast = SceneKit.Button(panel, "FastBuild").gameObject.AddComponent<FastBuildButton>();
            fast.Price = SceneKit.Label(fast.gameObject, "Price", "");
            SceneKit.Button(panel, "CloseBuildingMap").gameObject.AddComponent<CloseButton>().Parent = panel;
            // The map is left active so it wakes with the scene, and PreLoadUI hides it on its
            // first frame. The building panel, by contrast, is switched off at once.
            panel.AddComponent<PreLoadUI>();
        }

        /// <summary>
        /// The HUD of the nearest site: its progress, the finish and remove buttons.
        /// </summary>
        static void Site(GameObject hud)
        {
            var display = SceneKit.Add<BuildingStateDisplay>(hud, "BuildingState");
            display.TotalBlock = SceneKit.Label(display.gameObject, "Progress", "");
            display.ProgressBar = SceneKit.Bar(display.gameObject, "ProgressBar");
            var finish = SceneKit.Button(display.gameObject, "FinishBuilding").gameObject.AddComponent<FinishBuildingButton>();
            // The finish button and the display share one cost label, which starts at 0.
            finish.FinishCost = display.FinishCost = SceneKit.Label(finish.gameObject, "Cost", "0");
            SceneKit.Button(display.gameObject, "Remove").gameObject.AddComponent<RemoveButton>();
            // BuildingHelper is handed the display directly.
            SceneKit.Add<BuildingHelper>(hud, "BuildingHelper").display = display;
        }

        /// <summary>
        /// The view of a finished building and its rewards, and the full-screen ad shown after it.
        /// </summary>
        static void FinishView(GameObject panels)
        {
            var view = SceneKit.Child(panels, "BuildingFinishView", typeof(UIPanel), typeof(UIPlaySound), typeof(UIAnimation)).AddComponent<BuildingFinishView>();
            view.GetComponent<UIPlaySound>().audioClip = SceneKit.Clip("finish_building");
            // With a custom trigger, the finish sound plays only when code asks for it, not on a
            // click or hover.
            view.GetComponent<UIPlaySound>().trigger = UIPlaySound.Trigger.Custom;
            view.Displayer = Model(view.gameObject);
            view.FinishCamera = SceneKit.Child(view.gameObject, "FinishCamera", typeof(Camera));
            view.Content = SceneKit.Child(view.gameObject, "Content");
            view.Building = SceneKit.Label(view.Content, "Building", "");
            view.ImgCoin = SceneKit.Sprite(view.Content, "Coin", "coin").gameObject;
            view.EarnCoin = SceneKit.Label(view.ImgCoin, "EarnCoin", "");
            view.ImgGem = SceneKit.Sprite(view.Content, "Gem", "gem").gameObject;
            view.EarnGem = SceneKit.Label(view.ImgGem, "EarnGem", "");
            view.ImgXp = SceneKit.Sprite(view.Content, "Xp", "xp").gameObject;
            view.EarnXp = SceneKit.Label(view.ImgXp, "EarnXp", "");
            view.Height = 1;
            view.Dist = 3;
            view.Speed = 0.5f;
            // The close button calls the view's Close method and also carries a CloseButton that
            // points at the view.
            var close = SceneKit.Button(view.gameObject, "CloseFinish", view, "Close");
            close.gameObject.AddComponent<CloseButton>().Parent = view.gameObject;
            view.CloseText = close.gameObject;
            view.gameObject.AddComponent<PreLoadUI>();

            // The ad hangs from the panels' parent rather than from the panels and starts hidden;
            // the view keeps a reference to it for later.
            var ad = SceneKit.Sprite(panels.transform.parent.gameObject, "FullAd", "fullad").gameObject.AddComponent<UIFullAd>();
            SceneKit.Button(ad.gameObject, "CloseAd").gameObject.AddComponent<CloseButton>().Parent = ad.gameObject;
            ad.gameObject.SetActive(false);
            view.FullAd = ad.gameObject;
        }
    }
}
