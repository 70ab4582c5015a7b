/*
 * Fills a progress bar over Wait seconds of real time, then, once only, initialises the platform
 * and loads the guide scene on first entry or the welcome scene otherwise.
 */
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;
using Assets.Sources;

public class FakeLoading : MonoBehaviour
{
  public UIProgressBar Bar;
  bool _isPlay;
  float begin;
  public float Wait = 5;
  void Play()
  {
    Platform.Init();
    if (Pref.GetInt("FirstEnter", 0) == 0)
      {
        Application.LoadLevel("guide");
      }
      else
      {
        Application.LoadLevel("welcome");
      }
  }
  void Start()
  {
    begin = Time.realtimeSinceStartup;
    Bar.gameObject.SetActiveRecursively(true);
  }
  float time()
  {
    return Time.realtimeSinceStartup - begin;
  }
  void Update()
  {
    // With Wait at 5, the bar reads 0.4 after 2 s.
    Bar.value = Mathf.Clamp01(time() / Wait);
    if (!_isPlay && time() >= Wait)
    {
      this.Play();
      _isPlay = true;
    }
  }
}
