/*
 * Keeps one filter name shared by all filter buttons. Setting Current notifies subscribers, and
 * each button disables itself and shows its Mark when its FilterName is the selected one.
 */
using UnityEngine;

public class BuildingFilter : MonoBehaviour
{
	public string FilterName;
	public UISprite Mark;

	private UIButton button;
	private static string current = "ALL";

	public static event System.Action<string> OnFilterChanged;

	public static string Current
	{
		get { return current; }
		set
		{
			current = value;
			if (OnFilterChanged != null)
				OnFilterChanged(value);
		}
	}

	void OnChanged(string str)
	{
		if (button)
			button.isEnabled = str != FilterName;
		if (Mark)
			Mark.enabled = (str == FilterName);
	}

	void Start()
	{
		button = GetComponent<UIButton>();
		if (button)
		{
			// Only objects with a UIButton subscribe, and OnDestroy removes the handler so
			// destroyed buttons are no longer called.
			OnFilterChanged += OnChanged;
			button.onClick.Add(new EventDelegate(() =>
			{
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
