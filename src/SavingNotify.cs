/*
 * Every frame, shows this object's UILabel only while the "mc" library's isSaving export returns
 * true.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SavingNotify : MonoBehaviour
{
    [DllImport("mc", EntryPoint = "isSaving")]
    public static extern bool isSaving();

    private UILabel _label;

    void Awake()
    {
        _label = GetComponent<UILabel>();

    }

    void Update()
    {
        _label.enabled = isSaving();
    }



}
