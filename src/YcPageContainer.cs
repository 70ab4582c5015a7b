/*
 * Keeps one child YcPage active at a time. Pages found in Awake report when they are activated,
 * the shown page becomes Current, and UpdateState deactivates every other page. OnEnable returns
 * to Default, and OnDisable deactivates all pages.
 */
using System;
using UnityEngine;
using Libs;
using Object = UnityEngine.Object;

public class YcPageContainer : YcBehaviour
{
    [HideInInspector]
    public YcPage[] Pages;

    public YcPage Default;

    private YcPage _current;

    public YcPage Current
    {
        get { return _current; }
        set
        {
            // Assigning the page that is already current does nothing, so UpdateState is not
            // requested again.
            if (_current != value)
            {
                _current = value;
                Invoke(UpdateState);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Pages = GetComponentsInChildren<YcPage>(true);

        foreach (var page in Pages)
        {
            page.OnShow += OnShow;
            page.OnHide += OnHide;
        }

        // With no Default the first page found is used; Pages[0] throws when the container has no
        // pages.
        Current = Default != null ? Default : Pages[0];
    }

    private void OnHide(YcPage p)
    {
        UpdateState();
    }

    void OnShow(YcPage p)
    {
        if (_current != p)
        {
            Current = p;
        }
    }

    void OnEnable()
    {
        if (Default != null)
        {
            Current = Default;
        }
    }

    void OnDisable()
    {
        foreach (var page in Pages)
        {
            page.gameObject.SetActiveRecursively(false);
        }
    }

    /// <summary>
    /// The current page is left as it is; this never activates it.
    /// </summary>
    void UpdateState()
    {
        foreach (var page in Pages)
        {
            if (page != _current)
            {
                page.gameObject.SetActiveRecursively(false);
            }
        }
    }
}
