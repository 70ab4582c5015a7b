// Stand-in for the NGUI user-interface library (not here): the widgets keep their text, sprite,
// colour, value and fill, and draw nothing. Global namespace, as NGUI is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size;
    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }
    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
        buffer[size++] = item;
    }
    /// <summary>
    /// Clear also drops the buffer in this stub, whereas NGUI's BetterList only sets size to 0 and
    /// keeps the memory for reuse.
    /// </summary>
    public void Clear() { size = 0; buffer = new T[0]; }
    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;
    readonly MonoBehaviour target;
    readonly string methodName;
    public EventDelegate(Callback call) { callback = call; }
    /// <summary>A method named on a target, as a scene wires a button.</summary>
    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }
    public bool oneShot;
    public void Execute()
    {
        if (callback != null) callback();
        else if (target != null) target.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(target, null);
    }
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToList())
        {
            d.Execute();
            if (d.oneShot) list.Remove(d);
        }
    }
}

public class NGUIText { public enum Alignment { Automatic, Left, Center, Right, Justified } }

public class UIAtlas : MonoBehaviour { }

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public float alpha { get { return color.a; } set { color.a = value; } }
    public virtual Texture mainTexture { get; set; }
    /// <summary>
    /// This is empty here: nothing is drawn, so there is nothing to rebuild.
    /// </summary>
    public void SetDirty() { }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }
    public string text = "";
    public Effect effectStyle;
    public NGUIText.Alignment alignment;
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public string spriteName = "";
    public UIAtlas atlas;
    public Type type;
    public float fillAmount = 1;
}

public class UITexture : UIWidget
{
}

public class UIPanel : MonoBehaviour
{
    public void SetDirty() { }
}

public class UIRoot : MonoBehaviour
{
    public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }
    public Scaling scalingStyle = Scaling.FixedSize;
    public int manualHeight = 640, minimumHeight = 320, maximumHeight = 1536;
    public int activeHeight { get { return scalingStyle == Scaling.PixelPerfect ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; } }
}

public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }
    protected State mState;
    public virtual void SetState(State s, bool instant) { mState = s; }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public bool isEnabled
    {
        get { var c = collider; return enabled && (c == null || c.enabled); }
        set { var c = collider; if (c != null) c.enabled = value; else enabled = value; SetState(value ? State.Normal : State.Disabled, false); }
    }
    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}

public class UIPlaySound : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom, OnEnable, OnDisable }
    public AudioClip audioClip;
    public Trigger trigger = Trigger.OnClick;
    /// <summary>How many times the sound was played (nothing is heard here).</summary>
    public int PlayCount;
    void OnClick() { if (trigger == Trigger.OnClick) Play(); }
    void OnPress(bool down) { if ((down && trigger == Trigger.OnPress) || (!down && trigger == Trigger.OnRelease)) Play(); }
    /// <summary>
    /// This only counts plays, and a play is counted only when a clip is set and
    /// AudioListener.volume is above 0.
    /// </summary>
    public void Play() { if (audioClip != null && AudioListener.volume > 0) PlayCount++; }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public UIWidget foregroundWidget;
    public int numberOfSteps;
    float mValue = 1;
    public float value
    {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set
        {
            var v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            var s = foregroundWidget as UISprite;
            if (s != null) s.fillAmount = this.value;
            Notify();
        }
    }
    /// <summary>A bar tells its onChange once when it starts, so what shows its value is filled.</summary>
    void Start() { Notify(); }
    void Notify()
    {
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = null; }
    }
}

public class UISlider : UIProgressBar
{
    /// <summary>A drag moves the thumb along the bar's width.</summary>
    void OnDrag(Vector2 delta) { value += delta.x / (foregroundWidget != null ? foregroundWidget.width : 100); }
}

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public Arrangement arrangement;
    public float cellWidth = 200, cellHeight = 200;
    public int maxPerLine;
    public bool sorted, hideInactive = true, repositionNow;
    public BetterList<Transform> GetChildList()
    {
        var list = new BetterList<Transform>();
        var children = transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf);
        foreach (var t in sorted ? children.OrderBy(t => t.name) : children) list.Add(t);
        return list;
    }
    public Transform GetChild(int index) { var l = GetChildList(); return index < l.size ? l[index] : null; }
    public void AddChild(Transform t) { t.parent = transform; Reposition(); }
    public void Reposition()
    {
        int i = 0;
        foreach (var t in GetChildList())
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0, pos = maxPerLine > 0 ? i % maxPerLine : i;
            t.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(pos * cellWidth, -line * cellHeight, 0) : new Vector3(line * cellWidth, -pos * cellHeight, 0);
            i++;
        }
        repositionNow = false;
    }
    void Update() { if (repositionNow) Reposition(); }
}

public class UITable : MonoBehaviour
{
    public bool hideInactive = true, repositionNow;
    public List<Transform> children { get { return transform.Cast<Transform>().Where(t => !hideInactive || t.gameObject.activeSelf).ToList(); } }
    /// <summary>
    /// Rows are a fixed 100 units apart in child order, whereas NGUI's UITable spaces them by each
    /// child's measured bounds.
    /// </summary>
    public void Reposition() { int i = 0; foreach (var t in children) t.localPosition = new Vector3(0, -100 * i++, 0); repositionNow = false; }
    void Update() { if (repositionNow) Reposition(); }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// Both methods are empty in this stub: the view neither resets nor scrolls.
    /// </summary>
    public void ResetPosition() { }
    public void Scroll(float delta) { }
}

public class UIDragScrollView : MonoBehaviour { public UIScrollView scrollView; }

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;
    public readonly List<string> Paragraphs = new List<string>();
    public void Add(string text)
    {
        Paragraphs.Add(text);
        if (Paragraphs.Count > paragraphHistory) Paragraphs.RemoveAt(0);
        if (textLabel != null) textLabel.text = string.Join("\n", Paragraphs.ToArray());
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = UnityEngine.Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero; go.transform.localRotation = Quaternion.identity; go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }
    public static void Destroy(UnityEngine.Object obj)
    {
        var go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }
    public static void SetActiveChildren(GameObject go, bool state) { foreach (Transform t in go.transform) t.gameObject.SetActive(state); }
}
