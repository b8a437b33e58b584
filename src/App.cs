using System;
using UnityEngine;

/// <summary>
/// Shortcuts to the scene's managers. Each is looked up once and looked up again after its object
/// is gone.
/// </summary>
public static class App
{
    private static ApplicationManager s_State;
    private static UIManager s_UI;
    private static RankingController s_Ranking;

    public static ApplicationManager State { get { return Find(ref s_State); } }

    public static GameController GameControl { get { return GameController.instance; } }

    public static SoundManager Sound { get { return Singleton<SoundManager>.I; } }

    public static RankingController Ranking { get { return Find(ref s_Ranking); } }

    /// <summary>Both orientations of the UI sit in the scene; this is the one for the current mode.</summary>
    public static UIManager UI
    {
        get
        {
            if (s_UI == null)
            {
                string mode = GameControl.LandscapeMode ? " Landscape" : " Portrait";
                foreach (UIManager ui in UnityEngine.Object.FindObjectsOfType(typeof(UIManager)))
                {
                    if (ui.name.EndsWith(mode)) { s_UI = ui; }
                }
            }
            return s_UI;
        }
    }

    public static WebViewObject CreateWebView(string url, Action<string> callback, bool visible)
    {
        WebViewObject webView = new GameObject("WebViewObject").AddComponent<WebViewObject>();
        webView.Init(callback);
        webView.LoadURL(url);
        webView.SetVisibility(visible);
        return webView;
    }

    private static T Find<T>(ref T cache) where T : UnityEngine.Object
    {
        if (cache == null) { cache = UnityEngine.Object.FindObjectOfType<T>(); }
        return cache;
    }
}
