/*
 * Keeps a static stack of open panels; the button this sits on pops and hides the most recent one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Debuger = MyDebuger.Debuger;

public class PanelBack : MonoBehaviour
{
	public static void Clean(GameObject panel)
	{
		// A stack enumerates top first and its constructor pushes in order, so Reverse keeps the
		// original order.
		Panels = new Stack<GameObject>(Panels.Where(p => p != panel).Reverse());
	}

	public static Stack<GameObject> Panels = new Stack<GameObject>();

	public static void PopPanels()
	{
	    if (Panels.Count == 0)
	    {
	        return;
	    }

	    GameObject panel = Panels.Pop();
	    Debuger.Log(string.Format("Back {0}, PanelCount:{1}", panel.name, Panels.Count));
	    panel.SetActiveRecursively(false);
	}

	// Use this for initialization
	void Start()
	{
	    Panels.Clear();
	    GetComponent<UIButton>().onClick.Add((new EventDelegate(PopPanels)));
	}
}
