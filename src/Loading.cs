/*
 * On Start, loads the scene named by Level through UnityUtils.LoadLevel and ignores progress
 * reports.
 */
using UnityEngine;
using Libs;

public class Loading : MonoBehaviour
{

    public string Level;
    // Use this for initialization
    void Start()
    {

        StartCoroutine(UnityUtils.LoadLevel(Level, f => { }));

    }
}
