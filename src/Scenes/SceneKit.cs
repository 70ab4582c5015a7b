using System;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// What the scene builders share: the UI root with its camera, and plain widgets.
    /// </summary>
    public static class SceneKit
    {
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.parent = parent.transform;
                go.layer = parent.layer;
            }
            return go;
        }

        public static T Add<T>(GameObject parent, string name) where T : Component
        {
            return Child(parent, name).AddComponent<T>();
        }

        /// <summary>
        /// NGUI's root with its orthographic camera, which delivers the typed input.
        /// </summary>
        public static UIRoot Ui(GameObject parent = null)
        {
            var root = Add<UIRoot>(parent, "UI Root");
            root.gameObject.layer = LayerMask.NameToLayer("NGUI");
            var camera = Add<Camera>(root.gameObject, "UI Camera");
            camera.orthographic = true;
            camera.orthographicSize = 1;
            camera.transform.localPosition = new Vector3(0, 0, -10);
            camera.gameObject.AddComponent<UICamera>();
            return root;
        }

        public static UILabel Label(GameObject parent, string name, string text)
        {
            var label = Add<UILabel>(parent, name);
            label.text = text;
            return label;
        }

        public static UISprite Sprite(GameObject parent, string name, string sprite)
        {
            var s = Add<UISprite>(parent, name);
            s.spriteName = sprite;
            return s;
        }

        /// <summary>
        /// A button named for what it does, with its collider, background sprite and caption.
        /// </summary>
        public static UIButton Button(GameObject parent, string name)
        {
            var go = Child(parent, name);
            go.AddComponent<BoxCollider>();
            go.AddComponent<UISprite>().spriteName = "button";
            Label(go, "Label", name);
            return go.AddComponent<UIButton>();
        }

        /// <summary>
        /// A button wired to a method of target, as the scene named it.
        /// </summary>
        public static UIButton Button(GameObject parent, string name, MonoBehaviour target, string method)
        {
            var button = Button(parent, name);
            button.onClick.Add(new EventDelegate(target, method));
            return button;
        }

        /// <summary>
        /// A floating joystick at the lower left, with its centre, base and knob.
        /// </summary>
        public static GameJoystick Joystick(GameObject parent, string name)
        {
            var joystick = Child(parent, name, typeof(BoxCollider));
            joystick.transform.localPosition = new Vector3(-1.2f, -0.6f, 0);
            joystick.transform.localScale = Vector3.one * 0.01f;
            var stick = joystick.AddComponent<GameJoystick>();
            stick.Position = Child(joystick, "Centre").transform;
            stick.Bottom = Sprite(joystick, "Bottom", "joystick_base").transform;
            stick.Top = Sprite(joystick, "Top", "joystick_knob").transform;
            return stick;
        }

        public static AudioClip Clip(string name)
        {
            return AudioClip.Create(name, 4410, 1, 44100, false, false);
        }

        public static AnimationClip Anim(string name)
        {
            return new AnimationClip {name = name};
        }

        public static UIProgressBar Bar(GameObject parent, string name)
        {
            var bar = Add<UIProgressBar>(parent, name);
            bar.foregroundWidget = Sprite(bar.gameObject, "Foreground", "bar");
            bar.value = 0;
            return bar;
        }
    }
}
