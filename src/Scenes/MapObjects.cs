/*
 * Builds the map screen and the HUD button that opens it. A hidden panel under panels holds a
 * MapPanel, an orthographic camera rig, a touch surface, a joystick and Teleport, BackHome and
 * Close buttons. MapPanel, MapCamera and MapTouch are pointed at the same Center, Hint and Camera
 * objects, so dragging, zooming and teleporting all act on one shared view. A ShopPanel is also
 * added, but only when no ShopPanel exists anywhere under root.
 */
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The map: its panel, its camera rig and the HUD button that opens it.
    /// </summary>
    public static class MapObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            var panel = SceneKit.Child(panels, "MapPanel", typeof(UIPanel));
            var map = panel.AddComponent<MapPanel>();
            map.Speed = 0.5f;
            map.teleportConfig = new MapPanel.TeleportConfig();
            map.Center = SceneKit.Child(panel, "Center");
            map.Hint = SceneKit.Child(panel, "Hint");

            // The rig sits in the panel, so opening and closing the map enables and disables it.
            var rig = SceneKit.Child(panel, "MapCamera", typeof(Camera));
            var camera = rig.AddComponent<MapCamera>();
            // The chained assignment stores one Camera component on both MapCamera and MapPanel,
            // so both scripts drive the same view.
            camera.Camera = map.MapCamera = rig.GetComponent<Camera>();
            camera.Camera.orthographic = true;
            camera.Camera.farClipPlane = 500;
            camera.Target = map.Center.transform;
            camera.Range = 3;
            camera.Distance = 30;
            // SetCamera keeps the angle fixed (55, 330): the camera looks back along that offset.
            float pitch = 330 / 360f * Mathf.PI, yaw = 55 / 360f * Mathf.PI;
            // The offset is a point on a sphere: pitch is measured from the vertical through Cos,
            // and yaw turns it around that axis. The pitch value is about 2.88, so -Cos gives y ≈
            // 0.97 and Sin gives ≈ 0.26 sideways. The camera therefore sits high above the target
            // and looks down. Negating the offset makes LookRotation face back toward the origin.
            rig.transform.rotation = Quaternion.LookRotation(-new Vector3(Mathf.Sin(pitch) * Mathf.Cos(yaw), -Mathf.Cos(pitch), -Mathf.Sin(pitch) * Mathf.Sin(yaw)));

            var touch = SceneKit.Child(panel, "MapView", typeof(BoxCollider)).AddComponent<MapTouch>();
            // A 4 by 2 box with zero depth gives a flat hit area over the panel for drags.
            touch.GetComponent<BoxCollider>().size = new Vector3(4, 2, 0);
            touch.Camera = camera;
            touch.Hint = map.Hint;
            touch.Target = map.Center;
            touch.HintUI = SceneKit.Sprite(panel, "HintUI", "map_hint").gameObject;
            touch.PlayerUI = SceneKit.Sprite(panel, "PlayerUI", "map_player").gameObject;
            touch.Drag = MapTouch.DragType.Move;
            touch.Speed = new Vector2(0.1f, 0.1f);
            touch.MinDist = 10;
            // The camera's starting Distance of 30 lies inside this 10–60 range.
            touch.MaxDist = 60;

            map.Joystick = SceneKit.Joystick(panel, "Joystick");

            var teleport = SceneKit.Button(panel, "Teleport", map, "Teleport");
            teleport.transform.localPosition = new Vector3(1.4f, -0.8f, 0);
            map.CostLabel = teleport.GetComponentInChildren<UILabel>();
            SceneKit.Button(panel, "BackHome", map, "BackHome").transform.localPosition = new Vector3(1.4f, -0.5f, 0);
            var close = SceneKit.Button(panel, "CloseMap").gameObject.AddComponent<CloseButton>();
            close.transform.localPosition = new Vector3(1.6f, 0.85f, 0);
            close.Parent = panel;
            // The panel is built active and only hidden at the end. The HUD button below receives
            // it as its Object.
            panel.SetActive(false);

            var open = SceneKit.Button(hud, "Map").gameObject.AddComponent<ShowButton>();
            open.transform.localPosition = new Vector3(1.6f, 0.85f, 0);
            open.Object = panel;

            // Passing true includes inactive objects in the search. This matters because each
            // ShopPanel made here is deactivated on creation, so an inactive one would otherwise
            // be missed.
            if (root.GetComponentsInChildren<ShopPanel>(true).Length == 0)
            {
                var shop = SceneKit.Child(panels, "ShopPanel", typeof(UIPanel)).AddComponent<ShopPanel>();
                shop.CoinPage = SceneKit.Label(shop.gameObject, "CoinPage", "Gold").gameObject;
                shop.GemPage = SceneKit.Label(shop.gameObject, "GemPage", "Gems").gameObject;
                shop.gameObject.SetActive(false);
            }
        }
    }
}
