/// <summary>
/// Receives the phone's messages; VideoLoaded tells whether a rewarded video is ready.
/// </summary>
public static class AndroidListener
{
    public static bool VideoLoaded { get; set; }
}
