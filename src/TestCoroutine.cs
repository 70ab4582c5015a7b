/*
 * Keeps one coroutine that logs "test" and then waits 11 frames, repeating forever. Update starts
 * it whenever no handle is held. OnDisable drops the handle, so Update starts a new coroutine once
 * the behaviour updates again.
 */
using UnityEngine;
using System.Collections;

public class TestCoroutine : MonoBehaviour {
    Coroutine _coroutine;

    void Update() {
        if (_coroutine == null) {
            Debug.Log("start");
            // The handle is stored so Update starts only one coroutine while it is set.
            _coroutine = StartCoroutine(TestCor());
        }
    }
    IEnumerator TestCor() {
        while (true) {
            Debug.Log("test");
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
        }
    }
    void OnDisable() {
        // Clearing the handle is the only way Update starts the coroutine again.
        _coroutine = null;
    }
}
