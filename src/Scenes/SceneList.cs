using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The scenes the scripts load by name, each made by its builder.
    /// </summary>
    public static class SceneList
    {
        public const string First = "quality";

        public static void Register()
        {
            Engine.RegisterScene("quality", QualityScene.Build);
            Engine.RegisterScene("begin", BeginScene.Build);
            Engine.RegisterScene("guide", GuideScene.Build);
            Engine.RegisterScene("welcome", WelcomeScene.Build);
            Engine.RegisterScene("start", StartScene.Build);
            Engine.RegisterScene("game", GameScene.Build);
        }
    }
}
