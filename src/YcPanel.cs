/*
 * Base for NGUI panels that raise OnShow and OnHide with themselves when enabled or disabled.
 * PanelManager listens to these events to track the open panel.
 */
using System;
using UnityEngine;
using Libs;

[RequireComponent(typeof(UIPanel))]
public class YcPanel : YcBehaviour
{
    [HideInInspector]
    public PanelManager Manager;

    [HideInInspector]
    public UIPanel Panel;

    /// <summary>
    /// 界面打开时回调
    /// </summary>
    public event Action<YcPanel> OnShow;
    /// <summary>
    /// 界面关闭时回调
    /// </summary>
    public event Action<YcPanel> OnHide;

    private Transform[] _transforms;
    private bool[] _isActive;

    protected override void Awake()
    {
        base.Awake();
        Panel = GetComponent<UIPanel>();

        // Subscribed first, so a subclass's Show and Hide overrides run before the manager's
        // handlers, which are added later in its Start.
        OnShow += Show;
        OnHide += Hide;
    }

    protected virtual void Hide(YcPanel p)
    {
    }

    protected virtual void Show(YcPanel p)
    {
    }

    protected virtual void OnEnable()
    {
        if (OnShow != null)
            OnShow(this);
    }

    protected virtual void OnDisable()
    {
        if (OnHide != null)
            OnHide(this);
    }
}
