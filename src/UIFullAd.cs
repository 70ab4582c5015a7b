using UnityEngine;

/// <summary>
/// The full-screen ad: shown while the phone lets ads show ("AdFree" keeps it off).
/// </summary>
public class UIFullAd : MonoBehaviour
{
    public void Play()
    {
        if (Pref.HasKey("AdFree"))
            return;
        gameObject.SetActiveRecursively(true);
        if (Platform.ShowFullAd != null)
            Platform.ShowFullAd();
    }
}
