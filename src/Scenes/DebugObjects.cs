/*
 * Builds the debug tools on their own UI root: a hidden box holding a command console, a log
 * viewer with three lists and an FPS label, opened by the Debug button. It also adds a log label
 * to the game HUD.
 */
using MyDebuger;
using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The debug tools: the console, the log viewer and the FPS display, in a box that the Debug
    /// button opens; MarkDebug keeps them across scene loads, so they have their own root.
    /// </summary>
    public static class DebugObjects
    {
        public static void Build(GameObject root, GameObject hud, GameObject panels)
        {
            // Logging is switched on as the scene is built.
            Debuger.EnableLog = true;
            var debug = SceneKit.Child(null, "Debug Root", typeof(UIRoot), typeof(UnityDebugInfo), typeof(MarkDebug));
            debug.layer = LayerMask.NameToLayer("NGUI");
            // MarkDebug's list holds the debug root itself, so the whole tool tree is kept.
            debug.GetComponent<MarkDebug>().DontDestroy = new[] {debug};
            var box = SceneKit.Child(debug, "DebugBox");
            SceneKit.Button(debug, "Debug").gameObject.AddComponent<DebugBoxButton>().DebugBox = box;

            var console = SceneKit.Add<DebugCommand>(box, "Console");
            console.Label = SceneKit.Label(console.gameObject, "Command", "");
            SceneKit.Button(box, "Apply", console, "Apply");

            var viewer = SceneKit.Add<DebugLogDisplayer>(box, "LogViewer");
            viewer.InfoList = List(viewer.gameObject, "InfoPanel");
            viewer.WarningList = List(viewer.gameObject, "WarningPanel");
            viewer.ErrorList = List(viewer.gameObject, "ErrorPanel");
            viewer.InfoPanel = viewer.InfoList.gameObject;
            viewer.WarningPanel = viewer.WarningList.gameObject;
            viewer.ErrorPanel = viewer.ErrorList.gameObject;
            // Each tab name is also the name of the viewer method its button calls, so the names
            // must match those methods exactly.
            foreach (var tab in new[] {"Log", "Waring", "Error"}) SceneKit.Button(viewer.gameObject, tab, viewer, tab);

            SceneKit.Label(box, "FPS", "").gameObject.AddComponent<FPSDisplay>();
            box.SetActive(false);

            var log = SceneKit.Add<DebugLog>(hud, "_DebugLog");
            log.lb = log.gameObject.AddComponent<UILabel>();
        }

        static UITextList List(GameObject parent, string name)
        {
            var list = SceneKit.Add<UITextList>(parent, name);
            // Each text list writes into a label on its own object.
            list.textLabel = list.gameObject.AddComponent<UILabel>();
            return list;
        }
    }
}
