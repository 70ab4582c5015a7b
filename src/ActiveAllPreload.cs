/*
 * On start, raises the static IsPreload flag, activates every enabled PreLoadUI below this object,
 * inactive ones included, then clears the flag.
 */
using UnityEngine;

public class ActiveAllPreload : MonoBehaviour
{
    public static bool IsPreload = false;

    void Start()
    {
        IsPreload = true;
        var allPreload = GetComponentsInChildren<PreLoadUI>(true);
        foreach (var preload in allPreload)
        {
            if (preload.enabled)
                preload.gameObject.SetActiveRecursively(true);
        }
        IsPreload = false;
    }

}
