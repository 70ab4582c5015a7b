// Stand-in for NGUI's UICamera (not here): delivers the typed clicks, presses, drags and taps the
// way NGUI does (OnPress/OnClick/OnDragStart/OnDrag/OnDragEnd messages to the object, with
// UICamera.current and currentTouch set); a tap on the world goes to the fall-through object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos, lastPos, delta, totalDelta;
        public Camera pressedCam;
        public GameObject current, pressed, dragged;
        public float clickTime;
        public bool dragStarted;
    }

    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -100;
    public static GameObject fallThrough;
    public static Vector2 lastTouchPosition;
    static readonly Dictionary<int, MouseOrTouch> touches = new Dictionary<int, MouseOrTouch>();
    static readonly Dictionary<string, int> pressedByName = new Dictionary<string, int>();
    public static int touchCount { get { return touches.Count; } }
    public static MouseOrTouch GetTouch(int id) { MouseOrTouch t; return touches.TryGetValue(id, out t) ? t : null; }
    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    static UICamera()
    {
        Engine.CommandHandlers.Add(Command);
        Engine.Describers.Add(Describe);
    }

    void Awake() { if (current == null) { current = this; currentCamera = cachedCamera; } }
    void OnDestroy() { if (current == this) { current = null; currentCamera = null; touches.Clear(); pressedByName.Clear(); fallThrough = null; } }

    static string Describe(Component c)
    {
        var label = c as UILabel; if (label != null && label.enabled) return "\"" + label.text + "\"";
        var bar = c as UIProgressBar; if (bar != null) return "[bar " + bar.value.ToString("0.00", CultureInfo.InvariantCulture) + "]";
        var sprite = c as UISprite; if (sprite != null && sprite.enabled && sprite.spriteName != "") return "[" + sprite.spriteName + (sprite.fillAmount < 1 ? " " + sprite.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) : "") + "]";
        var texture = c as UITexture; if (texture != null && texture.enabled && texture.mainTexture != null) return "[texture " + texture.mainTexture.name + "]";
        var button = c as UIButton; if (button != null) return button.isEnabled ? "(button)" : "(button, disabled)";
        return null;
    }

    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static GameObject Named(string name)
    {
        var go = Engine.FindByName(name);
        if (go == null) throw new ArgumentException("Nothing named " + name + " is on screen");
        return go;
    }

    static Vector2 ScreenPos(GameObject go)
    {
        return currentCamera == null ? new Vector2(Screen.width / 2f, Screen.height / 2f) : (Vector2)currentCamera.WorldToScreenPoint(go.transform.position);
    }

    static bool Command(string verb, string[] args)
    {
        switch (verb)
        {
            case "click":
                {
                    var go = Named(args[0]);
                    int id = Press(go, ScreenPos(go));
                    Release(id, true);
                    return true;
                }
            case "press":
                {
                    var go = Named(args[0]);
                    pressedByName[args[0]] = Press(go, ScreenPos(go));
                    return true;
                }
            case "release":
                {
                    int id;
                    if (!pressedByName.TryGetValue(args[0], out id)) throw new ArgumentException(args[0] + " is not pressed");
                    pressedByName.Remove(args[0]);
                    // Releases without a click. In NGUI, a press and release on the same object
                    // with no drag gives OnClick, but a typed press and release here never does;
                    // only click, touch and hold send OnClick.
                    Release(id, false);
                    return true;
                }
            case "drag":
                {
                    int id; bool held = pressedByName.TryGetValue(args[0], out id);
                    if (!held) { var go = Named(args[0]); id = Press(go, ScreenPos(go)); Engine.Step(); }
                    Drag(id, new Vector2(Num(args[1]), Num(args[2])));
                    if (!held) Release(id, false);
                    return true;
                }
            case "touch":
            case "hold":
                {
                    if (fallThrough == null) throw new InvalidOperationException("Nothing takes taps on the world here");
                    int id = Press(fallThrough, new Vector2(Num(args[0]), Num(args[1])));
                    Engine.Wait(verb == "hold" ? Num(args[2]) : 2 * Engine.FrameTime);
                    Release(id, true);
                    return true;
                }
            case "type":
                {
                    var go = Named(args[0]);
                    var label = go.GetComponent<UILabel>() ?? go.GetComponentInChildren<UILabel>();
                    if (label == null) throw new ArgumentException(args[0] + " has no label to type into");
                    label.text = string.Join(" ", args.Skip(1).ToArray());
                    go.SendMessage("OnSubmit", label.text, SendMessageOptions.DontRequireReceiver);
                    return true;
                }
        }
        return false;
    }

    static void Select(int id)
    {
        currentTouchID = id;
        currentTouch = GetTouch(id);
    }

    static void Deselect() { currentTouch = null; currentTouchID = -100; }

    static int Press(GameObject go, Vector2 pos)
    {
        // Ids here are the smallest free number from 0. NGUI gives mouse buttons negative ids (-1
        // for the left button) and gives touches the platform's finger id.
        int id = 0;
        while (touches.ContainsKey(id)) id++;
        touches[id] = new MouseOrTouch { pos = pos, lastPos = pos, pressedCam = currentCamera, current = go, pressed = go, clickTime = Time.realtimeSinceStartup };
        lastTouchPosition = pos;
        Select(id);
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Deselect();
        return id;
    }

    static void Drag(int id, Vector2 delta)
    {
        var t = GetTouch(id);
        const int steps = 5;
        // The drag is split into five equal moves with a frame stepped between them, and
        // OnDragStart goes out on the first move, where NGUI waits for the pointer to pass its
        // drag threshold. A drag of (50, 0) gives five deltas of (10, 0).
        for (int i = 0; i < steps; i++)
        {
            Select(id);
            t.delta = delta / steps; t.lastPos = t.pos; t.pos += t.delta; t.totalDelta += t.delta;
            lastTouchPosition = t.pos;
            if (!t.dragStarted) { t.dragStarted = true; t.dragged = t.pressed; t.pressed.SendMessage("OnDragStart", null, SendMessageOptions.DontRequireReceiver); }
            t.pressed.SendMessage("OnDrag", t.delta, SendMessageOptions.DontRequireReceiver);
            Deselect();
            if (i < steps - 1) Engine.Step();
        }
    }

    static void Release(int id, bool click)
    {
        var t = GetTouch(id);
        Select(id);
        if (t.dragStarted) t.pressed.SendMessage("OnDragEnd", null, SendMessageOptions.DontRequireReceiver);
        t.pressed.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        if (click && !t.dragStarted) t.pressed.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Deselect();
        touches.Remove(id);
    }
}
