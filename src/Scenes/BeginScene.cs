using UnityEngine;

namespace Scenes
{
    /// <summary>
    /// The splash: FakeLoading fills its bar, then goes on to the guide or the welcome screen.
    /// </summary>
    public static class BeginScene
    {
        public static void Build()
        {
            var ui = SceneKit.Ui();
            var loading = SceneKit.Add<FakeLoading>(ui.gameObject, "FakeLoading");
            loading.Bar = SceneKit.Bar(ui.gameObject, "Bar");
            loading.Bar.gameObject.SetActive(false);
        }
    }
}
