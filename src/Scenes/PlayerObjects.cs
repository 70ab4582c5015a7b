/*
 * Builds the player and the core objects its scripts rely on, and returns the Player component.
 * The sound list mixes fixed names with two columns read from blocks.csv, and a BuildingManager is
 * filled from the Catalogue. The Player object carries physics, a Head, a Body and a stuck sensor.
 * The main camera follows the Head, and the PlayerController receives that camera, the walk sound
 * source, the animations and a HUD joystick. Taps that no NGUI widget takes fall through to an
 * Input object that raycasts toward the CubeSelector and other layers. The Fly state shows the Up
 * and Down buttons and hides Jump.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Voxel.Module.Building;

namespace Scenes
{
    /// <summary>
    /// The player and what moves it: its body and camera, the world input, the joystick and the
    /// Run, Fly, Up, Down, Jump and Camera buttons; and the core objects the player's scripts use.
    /// </summary>
    public static class PlayerObjects
    {
        public static Player Build(GameObject root, GameObject hud)
        {
            var sounds = SceneKit.Add<Sounds>(root, "Sounds");
            // Skip(1) drops the header row and blank lines are ignored. Each remaining line
            // contributes its zero-based columns 10 and 11, and a line with fewer than 11 fields
            // contributes nothing. File.ReadAllLines throws if the file is missing.
            var names = new[] {"put_stone", "system_button", "system_crystal", "system_money"}
                .Concat(File.ReadAllLines(Path.Combine(Engine.AssetsPath, "blocks.csv")).Skip(1).Where(l => l.Trim() != "")
                    .SelectMany(l => l.Split(',').Skip(10).Take(2)));
            // Distinct makes one clip per name even when several blocks share a sound. Each clip
            // is a 0.1 second mono clip: 4410 samples at 44100 Hz.
            sounds.Clips = names.Distinct().Select(SceneKit.Clip).ToList();

            var buildings = SceneKit.Add<BuildingManager>(root, "BuildingManager");
            buildings.Repertory = Catalogue.Repertory();
            buildings.BuildingList = Catalogue.BuildingList();

            var player = SceneKit.Child(root, "Player", typeof(Rigidbody), typeof(BoxCollider), typeof(Backpack), typeof(Player), typeof(PlayerController));
            player.layer = LayerMask.NameToLayer("Player");
            // The collider is 0.6 by 2 by 0.6 around the player's origin, so its top is at 1.0.
            player.GetComponent<BoxCollider>().size = new Vector3(0.6f, 2, 0.6f);
            // Freezing rotation keeps collisions from tipping the upright body over.
            player.rigidbody.freezeRotation = true;
            var script = player.GetComponent<Player>();
            script.WalkSoundSource = player.AddComponent<AudioSource>();
            script.Guides = new Player.GuideSettings();
            var head = SceneKit.Child(player, "Head");
            // The head sits 0.7 up, which is 0.3 below the collider's top.
            head.transform.localPosition = new Vector3(0, 0.7f, 0);
            var body = SceneKit.Child(player, "Body", typeof(Animation));
            var stuck = SceneKit.Child(player, "StuckCheck", typeof(BoxCollider), typeof(StuckCheck));
            // As a trigger, the sensor reports overlaps without pushing anything. The 0.2 cube
            // centred 0.6 up sits inside the upper body.
            stuck.GetComponent<BoxCollider>().isTrigger = true;
            stuck.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
            stuck.GetComponent<BoxCollider>().center = new Vector3(0, 0.6f, 0);
            script.StuckCheck = stuck.GetComponent<StuckCheck>();

            var camera = SceneKit.Child(root, "Main Camera", typeof(Camera), typeof(AudioListener));
            // The MainCamera tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            var personCamera = camera.AddComponent<PersonCamera>();
            // The camera follows the Head, not the player's origin. It is also given the Body
            // object.
            personCamera.target = head.transform;
            personCamera.SelfBody = body;
            personCamera.Cull = new PersonCamera.CullSetting();
            buildings.Hint = SceneKit.Child(root, "BuildingHint");

            var controller = player.GetComponent<PlayerController>();
            controller.cam = camera.GetComponent<Camera>();
            controller.WalkSoundSource = script.WalkSoundSource;
            controller.movementSettings.JumpSpeed = 7;
            // Each animation is an empty clip that carries only its name.
            controller.walk = SceneKit.Anim("walk");
            controller.run = SceneKit.Anim("run");
            controller.idle = SceneKit.Anim("idle");
            controller.randomIdle = SceneKit.Anim("randomIdle");

            var cube = SceneKit.Child(root, "CubeSelector", typeof(BoxCollider), typeof(AudioSource), typeof(InteractAble), typeof(CubeSelector));
            cube.layer = LayerMask.NameToLayer("Checker");
            // The selector is a trigger on the Checker layer, so raycasts can hit it without it
            // blocking the player.
            cube.GetComponent<BoxCollider>().isTrigger = true;
            cube.GetComponent<CubeSelector>().RemoveBlockSound = SceneKit.Clip("remove_block");
            var input = SceneKit.Add<InputControllor>(root, "Input");
            input.Camera = camera.GetComponent<Camera>();
            input.RaycastDist = 5;
            // The mask includes Checker, so rays up to 5 units long can reach the CubeSelector as
            // well as animals and buildings.
            input.Layers = LayerMask.GetMask("Checker", "Animal", "Building");
            input.cube = cube;
            // NGUI sends events that no UI collider takes to this object, so taps in the world
            // reach InputControllor.
            UICamera.fallThrough = input.gameObject;

            controller.Joystick = SceneKit.Joystick(hud, "Joystick");

            SceneKit.Button(hud, "Run").gameObject.AddComponent<RunButton>();
            SceneKit.Button(hud, "Fly").gameObject.AddComponent<FlyButton>();
            var up = SceneKit.Button(hud, "Up").gameObject.AddComponent<UpDownButton>();
            // The Up and Down buttons differ only in the sign of their 0.5 y offset.
            up.Focus = new Vector3(0, 0.5f, 0);
            var down = SceneKit.Button(hud, "Down").gameObject.AddComponent<UpDownButton>();
            down.Focus = new Vector3(0, -0.5f, 0);
            var jump = SceneKit.Button(hud, "Jump").gameObject.AddComponent<JumpButton>();
            SceneKit.Button(hud, "Camera").gameObject.AddComponent<CameraChange>();
            var showHide = SceneKit.Add<MoveStateShowHide>(hud, "MoveState");
            // Each entry names the state, whether that state shows or hides the target, and the
            // target. Fly shows Up and Down and hides Jump.
            showHide.List = new[]
            {
                new MoveStateShowHide.ShowParam {Listener = PlayerController.MoveState.Fly, Show = true, Target = up.gameObject},
                new MoveStateShowHide.ShowParam {Listener = PlayerController.MoveState.Fly, Show = true, Target = down.gameObject},
                new MoveStateShowHide.ShowParam {Listener = PlayerController.MoveState.Fly, Show = false, Target = jump.gameObject},
            };
            // Up and Down start hidden; the list above ties their showing to Fly.
            up.gameObject.SetActive(false);
            down.gameObject.SetActive(false);

            SceneKit.Add<NameDisplay>(hud, "Name").gameObject.AddComponent<UILabel>();
            var notify = SceneKit.Add<FloatNotify>(hud, "_FloatNotify");
            // Each floating notice lasts 2, shown through the empty label below.
            notify.duration = 2;
            notify.fotifyContext = SceneKit.Label(notify.gameObject, "Text", "");
            return script;
        }
    }
}
