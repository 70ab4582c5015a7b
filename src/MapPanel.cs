/*
 * Map screen. The joystick pans Center relative to the map camera's heading, and Update keeps the
 * teleport price label for the trip from the player to Hint current. Teleport charges gold and
 * moves the player to Hint. BackHome moves the player to the origin free of charge. Enabling
 * centres the view on the player and turns clouds off; disabling turns them back on.
 */
using UnityEngine;
using Voxel.World;
using Voxel.Math;
using Layout = Libs.Unity.Attributes.LayoutAttribute;

using Libs.Unity.Attributes;
public class MapPanel : YcPanel
{
    public int Range = 5;
    [MonoBean]
    Player player;

    [MonoBean]
    ActorManager _actorManager;

    [MonoBean]
    ShopPanel _shop;

    [System.Serializable]
    public class TeleportConfig
    {
        public int MinCost = 100;
        public int MaxCost = 1000;

        public float TeleportMinRange = 100;
        public float TeleportMaxRange = 800;

        /// <summary>
        /// Below TeleportMinRange the cost is MinCost, above TeleportMaxRange it is MaxCost, and in
        /// between it is linear and rounded up. With the defaults, distance 450 gives t = 350/700 =
        /// 0.5, which yields 550. Distance 101 gives 100 + 900/700, about 101.3, which rounds up to
        /// 102.
        /// </summary>
        public int CalcCost(Vector2i from, Vector2i to)
        {
            var distance = Vector2i.Distance(from, to);
            if (distance < TeleportMinRange)
                return MinCost;
            if (distance > TeleportMaxRange)
                return MaxCost;
            return Mathf.CeilToInt(Mathf.Lerp(MinCost, MaxCost, (distance - TeleportMinRange) / (TeleportMaxRange - TeleportMinRange)));
        }


    }
    public float Speed;
    public GameJoystick Joystick;

    public GameObject Center;
    public GameObject Hint;

    public Camera MapCamera;

    public UILabel CostLabel;
    public TeleportConfig teleportConfig;

    int cost = -1;

    public void Update()
    {
        Vector3 axis = new Vector3(Joystick.Axis.x * Speed, 0, Joystick.Axis.y * Speed);

        var cameraF = MapCamera.transform.forward;

        // Flattening the forward vector keeps panning horizontal whatever the camera pitch. (z, 0,
        // -x) is that heading turned 90° to the right, so joystick x pans sideways.
        cameraF.y = 0;
        cameraF = cameraF.normalized;


        Center.transform.position += cameraF * axis.z + new Vector3(cameraF.z, 0, -cameraF.x) * axis.x;
        var hintPos = new Vector2i((int)Hint.transform.position.x, (int)Hint.transform.position.z);
        var playerPos = new Vector2i(player.Position.x, player.Position.z);

        // The label is rebuilt only when the cost changes. cost starts at -1, so the first frame
        // always sets it.
        if (cost != teleportConfig.CalcCost(playerPos, hintPos))
        {
            cost = teleportConfig.CalcCost(playerPos, hintPos);
            CostLabel.text = string.Format("GO! [gold] {0}", cost);
        }
    }

    public void Teleport()
    {
        var hintPos = new Vector2i((int)Hint.transform.position.x, (int)Hint.transform.position.z);
        var playerPos = new Vector2i(player.Position.x, player.Position.z);

        // The cost is recomputed at click time from the current positions rather than read from
        // the label.
        var cost = teleportConfig.CalcCost(playerPos, hintPos);
        if (cost <= player.Backpack.Gold)
        {
            player.Backpack.Gold -= cost;
            player.transform.position = Hint.transform.position;
            gameObject.SetActiveRecursively(false);
            DailyQuest.Instance.Transport();
            player.Teleport++;
        }
        else
        {
            _shop.ShowCoin();
        }
    }

    public void BackHome()
    {
        player.transform.position = new Vector3(0, 1, 0);
        gameObject.SetActiveRecursively(false);
        // GoToTop runs on the player because this panel is deactivated on the line before.
        player.StartCoroutine(player.GoToTop());
    }

    protected override void OnEnable()
    {
        var pos = player.transform.position;
        pos.y = 0;
        Center.transform.position = pos;
        Cloud.Enable = false;
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Cloud.Enable = true;
    }
}
