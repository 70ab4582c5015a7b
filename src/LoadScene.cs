/*
 * Loads Scene at most once per component, because _isLoading is never cleared. Only the
 * synchronous path calls Dll.Instance.Exit first, and only when Native is set.
 */
using UnityEngine;
using MyDebuger;

public class LoadScene : MonoBehaviour
{
    public string Scene;
    public bool Async;
    public bool Native;
    private bool _isLoading;
    private AsyncOperation _op;

    public void Load()
    {
        if (_isLoading) return;
        _isLoading = true;

        if (!Async)
        {
            if (Native) Dll.Instance.Exit();
            Application.LoadLevel(Scene);
        }
        else
        {
            _op = Application.LoadLevelAsync(Scene);
        }
    }
}
