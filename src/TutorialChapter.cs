using System;
using UnityEngine;

/// <summary>
/// One chapter of the tutorial: Play shows it and makes it the current one; Finish or Skip hides
/// it and raises OnFinish, which plays the next chapter.
/// </summary>
public class TutorialChapter : MonoBehaviour
{
    public Tutorial Tutorial;

    public event Action OnFinish;

    public void Play()
    {
        Tutorial.Current = this;
        gameObject.SetActiveRecursively(true);
    }

    public void Finish()
    {
        gameObject.SetActiveRecursively(false);
        if (OnFinish != null)
            OnFinish();
    }

    public void Skip()
    {
        Finish();
    }

    public void Clear()
    {
        gameObject.SetActiveRecursively(false);
    }
}
