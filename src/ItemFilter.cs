/*
 * Keeps one static filter name shared by every ItemFilter. Setting Current notifies all subscribed
 * instances through OnFilterChanged. Each button is disabled while its own filter is active, only
 * that instance asks Grid to refresh, and Mark is dimmed on the inactive filters.
 */
using UnityEngine;
using MyDebuger;

public class ItemFilter : MonoBehaviour
{
    private static string current = "BASE";
    public static event System.Action<string> OnFilterChanged;
    public BagGrid Grid;

    public static string Current
    {
        get { return current; }
        set
        {
            current = value;
            Debuger.Log(current);
            if (OnFilterChanged != null)
                OnFilterChanged(value);
        }
    }

    public string FilterName;
    public UISprite Mark;
    UIButton button;

    void OnChanged(string str)
    {
        if (button)
        {
            button.isEnabled = str != FilterName;

            if (str == FilterName)
            {
                // Only the instance whose filter matches refreshes the grid, so a change triggers
                // one refresh.
                Grid.UpdateList(str);
            }
        }

        if (Mark)
        {
            Mark.alpha = str == FilterName ? 1.0f : 0.7843137f;
        }
    }

    void Start()
    {
        button = GetComponent<UIButton>();
        if (button)
        {
            // Only instances with a UIButton subscribe. OnDestroy removes the handler so the
            // static event does not keep destroyed instances.
            OnFilterChanged += OnChanged;
            button.onClick.Add(new EventDelegate(() =>
                {
                    // Clicking the filter that is already active raises no event.
                    if (FilterName != Current)
                        Current = FilterName;
                }));

            OnChanged(current);
        }
    }

    void OnEnable()
    {
        OnChanged(current);
    }

    void OnDestroy()
    {
        OnFilterChanged -= OnChanged;
    }

}
