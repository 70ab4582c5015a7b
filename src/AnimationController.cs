/*
 * Sends animation commands to every legacy Animation component found on this object and its
 * children at Awake, so a model made of several animated parts moves as one. Wrap mode,
 * cross-fade, play and stop are applied to each component in turn. IsPlaying reports true if any
 * component plays the named clip, and the array overload reports true if any listed clip is
 * playing.
 */
using UnityEngine;
public class AnimationController : MonoBehaviour
{
    public Animation[] animations;
    void Awake() {
        animations = GetComponentsInChildren<Animation>();
    }
    public void SetWrapMode(WrapMode wrapMode) {
        foreach (var a in animations) {
            a.wrapMode = wrapMode;
        }
    }
    public void CrossFade(string name)
    {
        foreach (var a in animations)
        {
            a.CrossFade(name);
        }
    }
    public void Play(string name,PlayMode playMode)
    {
        foreach (var a in animations)
        {
            a.Play(name, playMode);
        }
    }
    public bool IsPlaying(string name)
    {
        for (int i = 0; i < animations.Length; i++)
        {
            if (animations[i].IsPlaying(name))
                return true;
        }
        return false;
    }
    public bool IsPlaying(AnimationClip[] clips)
    {
        foreach (var clip in clips)
        {
            if (IsPlaying(clip.name))
            {
                return true;
            }
        }
        return false;
    }
    public void Stop(string name)
    {
        foreach (var a in animations)
        {
            a.Stop(name);
        }
    }
}
