using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's sound clips by name, made from Clips when the scene starts.
/// </summary>
public class Sounds : MonoBehaviour
{
    public List<AudioClip> Clips = new List<AudioClip>();

    public IDictionary<string, AudioClip> clip = new Dictionary<string, AudioClip>();

    void Awake()
    {
        foreach (var c in Clips)
            clip[c.name] = c;
    }
}
