using System.Linq;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The tutorial over the HUD: its chapters tell of the HUD's other parts, one after another,
    /// each going on with Next; SkipChapter skips the one shown. Once finished it no longer shows.
    /// </summary>
    public static class TutorialObjects
    {
        static readonly string[,] Chapters =
        {
            {"BagChapter", "Open the Bag for more blocks, plants and animals"},
            {"MissionsChapter", "Missions pay gold, gems and experience"},
            {"MapChapter", "The Map takes you anywhere in your world"},
        };

        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            var tutorial = SceneKit.Add<Tutorial>(hud, "Tutorial");
            tutorial.Chapters = Enumerable.Range(0, Chapters.GetLength(0)).Select(i =>
            {
                var chapter = SceneKit.Label(tutorial.gameObject, Chapters[i, 0], Chapters[i, 1]).gameObject.AddComponent<TutorialChapter>();
                SceneKit.Button(chapter.gameObject, "Next", chapter, "Finish");
                return chapter;
            }).ToArray();
            tutorial.BackupObjects = new[] {tutorial.gameObject};
            SceneKit.Button(tutorial.gameObject, "SkipChapter", tutorial, "Skip");
        }
    }
}
