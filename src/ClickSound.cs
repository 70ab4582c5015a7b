/*
 * On Start, gives the required UIPlaySound the clip named by Sound from the shared sound table, so
 * that clip plays when the UIPlaySound fires.
 */
using UnityEngine;
using Libs;
using Libs.Unity.Attributes;

[RequireComponent(typeof (UIPlaySound))]
public class ClickSound : YcBehaviour
{
    private AudioClip _clip;
    private UIPlaySound _source;

    [MonoBean] private Sounds _sounds;

    public string Sound = "system_button";

    private void Start()
    {
        _clip = _sounds.clip[Sound];
        _source = GetComponent<UIPlaySound>();
        _source.audioClip = _clip;
    }
}
