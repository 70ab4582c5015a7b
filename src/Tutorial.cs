/*
 * Plays the chapters in order, once per player: each chapter's OnFinish starts the next chapter's
 * Play, and the last one calls Finish. Play records the active flag of every object under
 * BackupObjects. Finish restores those flags, stores the finished flag in Pref and deactivates the
 * tutorial. Awake wires up and activates the chapters; Start then hides them and calls Play after
 * the frame ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    public TutorialChapter[] Chapters;

    public bool DebugMode;

    public GameObject[] BackupObjects;

    public TutorialChapter Current;

    public Dictionary<GameObject, bool> States = new Dictionary<GameObject, bool>();
    
    void Awake()
    {
        // Needs at least one chapter. With three chapters, 0 leads to 1, 1 leads to 2, and 2 leads
        // to Finish.
        for (var i = 0; i < Chapters.Length - 1; i++)
        {
            Chapters[i].Tutorial = this;
            Chapters[i].OnFinish += Chapters[i + 1].Play;
        }
        Chapters[Chapters.Length-1].Tutorial = this;
        Chapters[Chapters.Length-1].OnFinish += Finish;

        foreach (var chapter in Chapters)
        {
            chapter.gameObject.SetActiveRecursively(true);
        }

        // DebugMode clears each chapter and the finished flag, so the tutorial plays again.
        if (DebugMode)
        {
            foreach (var chapter in Chapters)
                chapter.Clear();
            Clear();
        }
    }

    IEnumerator Start()
    {
        foreach (var chapter in Chapters)
        {
            chapter.gameObject.SetActiveRecursively(false);
        }

        yield return new WaitForEndOfFrame();

        Play();
    }
    
    public void Play()
    {
        if (IsFinished())
        {
            Finish();
            return;
        }
        
        States.Clear();
        foreach (var go in BackupObjects)
        {
            // The true argument includes inactive children, so objects that start hidden are
            // restored as hidden.
            foreach (var tr in go.GetComponentsInChildren<Transform>(true))
            {
                var obj = tr.gameObject;
                States[obj] = obj.active;
            }
        }

        Chapters[0].Play();
    }

    private bool IsFinished()
    {
        return Pref.GetInt("TutorialFinished", 0) != 0;
    }

    public void Clear()
    {
        Pref.SetInt("TutorialFinished", 0);
    }

    public void Finish()
    {
        Pref.SetInt("TutorialFinished", 1);

        foreach (var pair in States)
            pair.Key.SetActiveRecursively(pair.Value);

        States.Clear();

        gameObject.SetActiveRecursively(false);

    }

    public void Skip()
    {
        Current.Skip();
    }
}
