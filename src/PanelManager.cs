/*
 * Tracks which child YcPanel is open. Showing one deactivates the others and records it as
 * Current, and while Current is set GameMain is scaled to zero and the camera is disabled.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using MyDebuger;

public class PanelManager : YcBehaviour
{
    [MonoBean]
    private PersonCamera Camera;
    public GameObject GameMain;

    public YcPanel[] Panels;

    public YcPanel Current;

    protected override void Awake()
    {
        base.Awake();
        Panels = GetComponentsInChildren<YcPanel>(true);
        transform.localScale = Vector3.one;
    }

    void Start()
    {
        // Handlers are attached in Start, after the panels' OnEnable at load, so a panel already
        // active then is not recorded until it is shown again.
        foreach (YcPanel panel in Panels)
        {
            panel.Manager = this;
            panel.OnShow += PanelOnShow;
            panel.OnHide += PanelOnHide;
        }
    }

    void PanelOnHide(YcPanel p)
    {
        if (Current == p)
        {
            Current = null;
        }

        UpdateState();
    }

    void PanelOnShow(YcPanel p)
    {
        foreach (YcPanel panel in Panels)
        {
            if (panel != p)
            {
                // Deactivating a panel raises its OnHide, which clears Current here if that panel
                // was current.
                panel.gameObject.SetActiveRecursively(false);
            }
        }

        Current = p;

        UpdateState();
    }

    private void UpdateState()
    {
        GameMain.transform.localScale = Current == null ? Vector3.one : Vector3.zero;

        Camera.GetComponent<Camera>().enabled = Current == null;
    }
}
