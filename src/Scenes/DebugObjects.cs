using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The debug tools: the console, the log viewer and the FPS display.
    /// </summary>
    public static class DebugObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
