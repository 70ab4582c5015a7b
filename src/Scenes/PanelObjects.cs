/*
 * Builds the panel layer. The panels object gets the manager components, a back button, a rating
 * dialog and a settings panel with two tab pages. The HUD gets a Settings button and a video-ad
 * button. The rating dialog and the settings panel both come from Closable, so both carry the same
 * back-button and widget components, and both are listed in the WidgetList. The Settings component
 * sits on panels itself but holds the buttons, sliders and labels built inside the Options page.
 */
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The panel manager, the back button, settings and the small screens.
    /// </summary>
    public static class PanelObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            panels.AddComponent<PanelManager>().GameMain = hud;
            // SceneKit.Child copies the parent's layer, so every object built under panels below
            // inherits the layer recorded here.
            panels.AddComponent<LayerMark>().Layer = panels.layer;
            var widgets = panels.AddComponent<WidgetList>();
            SceneKit.Button(panels, "Back").gameObject.AddComponent<PanelBack>();

            var rate = Closable(panels, "RatePrompt").AddComponent<Rate>();
            rate.gameObject.AddComponent<YcDialog>();
            // The dialog names its own GameObject as the panel it controls.
            rate.Panel = rate.gameObject;
            SceneKit.Label(rate.gameObject, "Text", "Enjoying the game? Rate us!");
            rate.Button = SceneKit.Button(rate.gameObject, "RateOK");
            rate.Close = SceneKit.Button(rate.gameObject, "RateClose");

            var panel = Closable(panels, "SettingsPanel");
            panel.AddComponent<YcPanel>();
            // The panel is hidden before the HUD ShowButton receives it, so it starts closed.
            panel.SetActive(false);
            SceneKit.Button(hud, "Settings").gameObject.AddComponent<ShowButton>().Object = panel;
            var frame = SceneKit.Sprite(panel, "Frame", "panel");
            frame.width = 600;
            var shade = SceneKit.Sprite(panel, "Shade", "shade");
            // The shade gets its own collider, because NGUI delivers clicks only to objects that
            // have one. Without it, ClickToClose would never fire.
            shade.gameObject.AddComponent<BoxCollider>();
            shade.gameObject.AddComponent<ClickToClose>().Target = panel;
            SceneKit.Button(panel, "Close").gameObject.AddComponent<CloseButton>().Parent = panel;
            // Both entries were made by Closable, so each carries a ManagedWidget.
            widgets.Widgets = new[] {new WidgetList.WidgetInfo {Prefab = panel}, new WidgetList.WidgetInfo {Prefab = rate.gameObject}};

            // The tab list uses the 600-wide frame sprite as its container.
            var tabs = SceneKit.Add<YcList>(panel, "Tabs");
            tabs.Container = frame;
            var pages = SceneKit.Add<YcPageContainer>(panel, "Pages");
            var more = Page(tabs, pages, "More");
            SceneKit.Button(more, "Rate").gameObject.AddComponent<ShowButton>().Object = rate.gameObject;
            SceneKit.Button(more, "Exit").gameObject.AddComponent<ClickToExit>();
            var options = Page(tabs, pages, "Options");
            // Options becomes the default page even though More is added first.
            pages.Default = options.GetComponent<YcPage>();

            // The component lives on panels rather than on SettingsPanel, so it is not deactivated
            // when that panel is hidden.
            var settings = panels.AddComponent<Settings>();
            settings.SoundOn = SceneKit.Button(options, "SoundOn");
            settings.SoundOff = SceneKit.Button(options, "SoundOff");
            settings.NotiOn = SceneKit.Button(options, "NotiOn");
            settings.NotiOff = SceneKit.Button(options, "NotiOff");
            settings.Sensitivity = Slider(options, "Sensitivity");
            // The value labels start empty.
            settings.SensitivityLabel = SceneKit.Label(options, "SensitivityLabel", "");
            settings.ViewDist = Slider(options, "ViewDist");
            settings.ViewDistLabel = SceneKit.Label(options, "ViewDistLabel", "");

            // The video-ad entry is a collider-backed HUD object with an icon and a caption;
            // TestAd supplies its behaviour.
            var video = SceneKit.Child(hud, "VideoAd", typeof(BoxCollider), typeof(TestAd));
            SceneKit.Sprite(video, "Icon", "video");
            SceneKit.Label(video, "Label", "Free gems");
        }

        /// <summary>
        /// A panel or dialog that the back button closes.
        /// </summary>
        static GameObject Closable(GameObject parent, string name)
        {
            // Creates the object with these four components already attached, under the parent and
            // on its layer.
            return SceneKit.Child(parent, name, typeof(UIPanel), typeof(PanelCloseRegister), typeof(BackObj), typeof(ManagedWidget));
        }

        /// <summary>
        /// A page of the container, with its tab button.
        /// </summary>
        static GameObject Page(YcList tabs, YcPageContainer pages, string name)
        {
            // The page is named by appending "Page", so "More" becomes "MorePage". Its tab button
            // keeps the bare name "More" and shows that page.
            var page = SceneKit.Add<YcPage>(pages.gameObject, name + "Page");
            page.Container = pages;
            SceneKit.Button(tabs.gameObject, name).gameObject.AddComponent<ShowButton>().Object = page.gameObject;
            return page.gameObject;
        }

        /// <summary>
        /// Builds a slider with a collider, so it receives drags, and a "bar" sprite as the
        /// foreground widget it fills.
        /// </summary>
        static UISlider Slider(GameObject parent, string name)
        {
            var slider = SceneKit.Add<UISlider>(parent, name);
            slider.gameObject.AddComponent<BoxCollider>();
            slider.foregroundWidget = SceneKit.Sprite(slider.gameObject, "Foreground", "bar");
            return slider;
        }
    }
}
