/*
 * Opens the platform's more-games entry on click, and uses Pref to remember the click so that the
 * Red marker stays hidden.
 */
using UnityEngine;
using MyDebuger;

[RequireComponent(typeof(UIButton))]
public class MoreGame : MonoBehaviour
{
    public GameObject Red;

    void Start()
    {
        Platform.Init();
        if (Red != null)
        {
            // Red shows only while MoreGameClicked is still 0, the default when the key has never
            // been set.
            Red.SetActiveRecursively(Pref.GetInt("MoreGameClicked", 0) == 0);
        }
        GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                if (Platform.MoreGame != null)
                {
                    Platform.MoreGame();
                }
                Pref.SetInt("MoreGameClicked", 1);
                Debuger.Log("Hide");
                if (Red != null)
                {
                    Red.SetActiveRecursively(false);
                }
            }));
    }
}
