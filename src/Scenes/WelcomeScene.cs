/*
 * Builds the title screen under a new UI root: a Welcome component holding the root, a background
 * texture and the full-screen ad, plus a title label and Play and MoreGame buttons handed the
 * Welcome with its Play and MoreGame methods.
 */
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The title screen: its background, the full-screen ad, and the Play and MoreGame buttons.
    /// </summary>
    public static class WelcomeScene
    {
        public static void Build()
        {
            var ui = SceneKit.Ui();
            var welcome = SceneKit.Add<Welcome>(ui.gameObject, "Welcome");
            welcome.Root = ui;
            welcome.Background = SceneKit.Add<UITexture>(ui.gameObject, "Background");
            welcome.Background.mainTexture = new Texture2D(1, 1) { name = "background" };
            welcome.FullAd = SceneKit.Sprite(ui.gameObject, "FullAd", "fullad").gameObject;
            SceneKit.Label(ui.gameObject, "Title", "Block World");
            SceneKit.Button(ui.gameObject, "Play", welcome, "Play");
            // MoreGame's Red is a sprite made as the button's own child.
            var more = SceneKit.Button(ui.gameObject, "MoreGame", welcome, "MoreGame").gameObject.AddComponent<MoreGame>();
            more.Red = SceneKit.Sprite(more.gameObject, "Red", "red").gameObject;
        }
    }
}
