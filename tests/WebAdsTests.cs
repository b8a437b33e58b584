/*
 * Checks the web view screens and the two ad strips against a server whose ad list and failure
 * switch the tests control. Web screens are opened through the UI, and their WebViewObject is read
 * for URL and bottom margin and fed page messages. The pause strip is reached by starting a run
 * and pressing Escape. The result strip is reached by setting stamina almost to zero and waiting
 * for the result. Both strip tests then restart with AdsFail set and check that the strip is
 * disabled or hidden.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Web screens and the ad strips of the pause menu and the result.</summary>
public class WebAdsTests : SceneTest
{
    static WebViewObject View() { return Object.FindObjectOfType<WebViewObject>(); }

    [Fact]
    public void WebScreensShowTheirPageWithoutAdsAndOpenLinks()
    {
        Start();
        Scene.UI.Menu.Close();
        Host.Frames(1);
        Scene.UI.PrivacyPolicy.Open();
        // While the policy page is open native ads are off and the view has a bottom of 144.
        // Closing the screen destroys the view and turns ads back on.
        Assert.Equal((UIPrivacyPolicy.POLICY_URL + "?app=com.example.runner", 144, false), (View().Url, View().Bottom, Native.AdsEnabled));
        View().OnPageMessage("http://link.example/");
        // A link message opens the link, while close opens nothing, so the link is the only URL
        // recorded.
        View().OnPageMessage("close");
        Assert.Equal("http://link.example/", Host.OpenedUrls.Single());
        Scene.UI.PrivacyPolicy.Close();
        Host.Frames(1);
        Assert.Null(View());
        Assert.True(Native.AdsEnabled);

        // In landscape the recommend list asks for the landscape window and uses a bottom of 72.
        // With no network, the network error dialog is shown.
        Scene.Game.LandscapeMode = true;
        Native.NetworkConnected = false;
        Scene.UI.RecommendApp.Open();
        Assert.Equal((Scene.Server.Url + "ads/pickuplist?app=com.example.runner&window=landscape&market=google", 72), (View().Url, View().Bottom));
        Assert.Equal(Scene.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE), Native.Shown.Last().Message);
        var target = new GameObject("Caller");
        // SetCloseButtonEvent points the close button's UIButtonMessage at the given target and
        // method name.
        Scene.UI.RecommendApp.SetCloseButtonEvent(target, "OnDone");
        var close = Find("Panel RecommendApp/Button Close").GetComponent<UIButtonMessage>();
        Assert.Equal((target, "OnDone"), (close.target, close.functionName));
    }

    void Pause()
    {
        CustomSaveData.save_field.HasFinishedTutorial = true;
        App.State.Change(ApplicationManager.STATE.GAME);
        Host.Frames(3);
        // Escape during the game opens the pause menu, and four frames give the ad request and the
        // panel time to set up.
        Host.PressKey(KeyCode.Escape);
        Host.Frames(4);
    }

    [Fact]
    public void ThePauseStripShowsOneAdAtATimeAndOpensIt()
    {
        Start();
        Pause();
        const string Ads = "Panel Pause Menu Portrait/Panel Ads/";
        Assert.Contains(Scene.Server.Requests, r => r.StartsWith("GET /ads/recommendations?") && r.EndsWith("&window=landscape&market=google&type=interstitial"));
        Assert.True(Find(Ads.TrimEnd('/')).GetComponent<UIPanel>().enabled);
        Assert.Equal((new Vector3(64, 64, 1), "Puzzle"), (Find(Ads + "AdSprite").transform.localScale, Find(Ads + "Text").GetComponent<TextMesh>().text));
        // Select is lazy, so the clicks only happen as the assertion enumerates titles. With two
        // ads, Next and Prev wrap around: Puzzle, Racer, Puzzle.
        var titles = new[] { "Button Next", "Button Next", "Button Prev", "Button Prev" }.Select(b =>
        {
            Click(Ads + b);
            Host.Frames(1);
            return Find(Ads + "Text").GetComponent<TextMesh>().text;
        });
        Assert.Equal(new[] { "Racer", "Puzzle", "Racer", "Puzzle" }, titles);
        Click(Ads + "Button Ad");
        // The Ad button opens the shown ad's link and tracks a page named after that ad.
        Assert.Equal(("https://apps.example/puzzle", "/pause_ad/Puzzle"), (Host.OpenedUrls.Last(), Native.TrackedPages.Last()));

        Start();
        Scene.Server.AdsFail = true;
        Pause();
        Assert.False(Find(Ads.TrimEnd('/')).GetComponent<UIPanel>().enabled);
    }

    void RunToResult()
    {
        CustomSaveData.save_field.HasFinishedTutorial = true;
        App.State.Change(ApplicationManager.STATE.GAME);
        Host.Frames(3);
        // Stamina set to 0.01 ends the run quickly, so the result comes within the default wait.
        Host.Set(Scene.Game.CurrentCharacter, "m_CurrentStamina", 0.01f);
        Reach(ApplicationManager.STATE.RESULT);
        Host.Frames(3);
    }

    [Fact]
    public void TheResultStripLaysOutPulsingIconsThatOpenTheirAd()
    {
        Start();
        // An extra ad named Broken is added, yet only two icons appear, at x -150 and 0.
        Scene.Server.AddAd("Broken", "https://apps.example/broken", 0, 0);
        RunToResult();
        var icons = Find("Panel Result/Panel Ads").transform.Cast<Transform>().Where(t => t.name.StartsWith("AdsIcon_")).ToArray();
        Assert.Equal(new[] { "AdsIcon_0", "AdsIcon_1" }, icons.Select(i => i.name));
        Assert.Equal(new[] { -150f, 0f }, icons.Select(i => i.localPosition.x));
        // Icons pulse with a ping-pong scale tween up to 105, so half a second in, the x scale
        // lies strictly between rest and peak.
        var tween = icons[0].GetComponent<TweenScale>();
        Assert.Equal(105f, tween.to.x, 3);
        Assert.Equal(UITweener.Style.PingPong, tween.style);
        Host.Seconds(0.5f);
        Assert.InRange(icons[0].localScale.x, 100.5f, 104.5f);
        Assert.Equal("Racer", icons[1].GetComponentInChildren<TextMesh>().text);
        Click("Panel Result/Panel Ads/AdsIcon_1");
        Assert.Equal(("https://apps.example/racer", "/result_ad/Racer"), (Host.OpenedUrls.Last(), Native.TrackedPages.Last()));

        Start();
        Scene.Server.AdsFail = true;
        RunToResult();
        Assert.False(Find("Panel Result/Panel Ads").activeSelf);
    }
}
