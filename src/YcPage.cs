/*
 * Reports its own activation and deactivation through OnShow and OnHide, which YcPageContainer
 * subscribes to in order to track the current page.
 */
using System;
using UnityEngine;
using Libs;
using Object = UnityEngine.Object;

public class YcPage : YcGroup
{
    public YcPageContainer Container;

    public Action<YcPage> OnShow;
    public Action<YcPage> OnHide;

    private void OnEnable()
    {
        if (OnShow != null)
            OnShow(this);
    }

    private void OnDisable()
    {
        if (OnHide != null)
            OnHide(this);
    }
}
