using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// Daily rewards, missions, the main quest and achievements.
    /// </summary>
    public static class QuestObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
        }
    }
}
