/*
 * Drives the title menu, the lobby and the fortune screen through SceneTest. Each test starts the
 * scene, clicks buttons by their hierarchy path and advances frames or seconds on Host before it
 * checks scene objects, saved data and the Native stubs. Market and network flags are set on
 * GameControllerBase and Native before the click or state that reads them. The carousel checks
 * wait after each drag or click, because panel positions are only compared once the slide has had
 * time to settle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Title menu, lobby and fortune screen, from the start.</summary>
public class MenuTests : SceneTest
{
    /// <summary>
    /// Shared path prefix for every button on the main title page; callers append only the button
    /// name.
    /// </summary>
    const string Main = "Panel Title Portrait/PanelGroup/Panel Main/";

    /// <summary>
    /// The banner is the scene's WebViewObject, so this returns null whenever no banner was
    /// created.
    /// </summary>
    static WebViewObject Banner() { return Object.FindObjectOfType<WebViewObject>(); }

    [Fact]
    public void TheTitleOpensWithBannerHintAndMusic()
    {
        Start();
        var banner = Banner();
        // The banner URL is the stub server's URL plus query values for the app, the portrait
        // window, the current market and a version.
        Assert.Equal(Scene.Server.Url + "ads/create?app=com.example.runner&window=portrait&market=google&version=2", banner.Url);
        // The four margins are compared as one tuple so a failure shows all of them together; the
        // bottom value is the 1280 screen height less 128.
        Assert.Equal((0, 0, 0, 1280 - 128), (banner.Left, banner.Top, banner.Right, banner.Bottom));
        Assert.Contains(Native.Shown, m => m.Message == Scene.UI.GetGameMessage(Message.Game_msg.HINT_INSTALL));
        Assert.True(Singleton<SoundManager>.I.GetComponents<AudioSource>().Single(s => s.clip.name == "BGM_MENU").isPlaying);
        CustomSaveData.Load();
        // Reloading from storage before the check shows that the title visit count was saved, not
        // just raised in memory.
        Assert.Equal(1, CustomSaveData.save_field.totalViewCountTitle);
        NoErrors();
    }

    [Theory]
    [InlineData(GameControllerBase.MARKET.T_STORE, true)]
    [InlineData(GameControllerBase.MARKET.GOOGLE, false)]
    public void NoBannerForTStoreOrOffline(GameControllerBase.MARKET market, bool online)
    {
        // The scene is started by hand instead of through Start() so the market and network flags
        // are in place before the menu state is reached.
        Scene = GameScene.Start();
        GameControllerBase.Market = market;
        Native.NetworkConnected = online;
        Reach(ApplicationManager.STATE.MENU);
        Assert.Null(Banner());
    }

    /// <summary>
    /// Presses at x = from, holds for two frames, moves to x = to and releases, all at y = 400,
    /// then waits two seconds for the carousel to finish sliding.
    /// </summary>
    void Drag(float from, float to)
    {
        Host.SetMouse(true, new Vector3(from, 400, 0));
        Host.Frames(2);
        Host.SetMouse(true, new Vector3(to, 400, 0));
        Host.Frames(2);
        Host.SetMouse(false, new Vector3(to, 400, 0));
        Host.Seconds(2);
    }

    /// <summary>
    /// Horizontal offset of the whole carousel; each page is 1280 wide, so -1280 means one page to
    /// the right of the main page.
    /// </summary>
    float GroupX { get { return Find("Panel Title Portrait/PanelGroup").transform.localPosition.x; } }
    float PanelX(string name) { return Find("Panel Title Portrait/PanelGroup/" + name).transform.localPosition.x; }

    [Fact]
    public void TheCarouselFlipsByDragsAndArrowsWithoutEnd()
    {
        Start();
        // A 300-unit drag to the left flips one page: the group moves to -1280 and Panel Sound is
        // moved to 2560, ahead of the new page, so the carousel has no end.
        Drag(500, 200);
        Assert.Equal(-1280, GroupX, 0);
        Assert.Equal(2560, PanelX("Panel Sound"), 0);
        Assert.False(Banner().Visible);
        // A drag of only 10 units is too short to flip, so the group stays at -1280.
        Drag(500, 490);
        Assert.Equal(-1280, GroupX, 0);
        // A 700-unit drag to the right returns to the main page, where the banner is visible
        // again.
        Drag(200, 900);
        Assert.Equal(0, GroupX, 0);
        Assert.True(Banner().Visible);
        // The left arrow moves the group to +1280 and Panel Ranking is moved to -2560, which shows
        // the wrap-around in the other direction.
        Click(Main + "Button MoveLeftPanel");
        Host.Seconds(2);
        Assert.Equal(1280, GroupX, 0);
        Assert.Equal(-2560, PanelX("Panel Ranking"), 0);
        // Two right-arrow clicks without waiting in between still add up: from +1280 two pages
        // right gives -1280.
        Click(Main + "Button MoveRightPanel");
        Click(Main + "Button MoveRightPanel");
        Host.Seconds(2);
        Assert.Equal(-1280, GroupX, 0);
    }

    [Fact]
    public void StartStopsTheMusicAndOpensTheLobbyWhichStartsARunOrGoesBack()
    {
        Start();
        Click(Main + "Button GameStart");
        Reach(ApplicationManager.STATE.ROBBY);
        Assert.Contains("Fade:FadeOut", Host.Played);
        Assert.False(Find("Panel Title Portrait").activeSelf);
        // Waits just over a second after reaching the lobby before checking that no AudioSource on
        // the SoundManager is still playing.
        Host.Seconds(1.1f);
        Assert.DoesNotContain(Singleton<SoundManager>.I.GetComponents<AudioSource>(), s => s.isPlaying);
        // Back returns to the menu, and a second GameStart shows the lobby can be entered again
        // before Start begins a run.
        Click("Panel Robby/Button Back");
        Reach(ApplicationManager.STATE.MENU);
        Click(Main + "Button GameStart");
        Reach(ApplicationManager.STATE.ROBBY);
        Click("Panel Robby/Button Start");
        Reach(ApplicationManager.STATE.GAME);
        Assert.False(Find("Panel Robby").activeSelf);
        Assert.NotNull(Scene.Game.CurrentCharacter);
        NoErrors();
    }

    [Fact]
    public void HowToDimsAndClosesRankingChangesStateSNSOpens()
    {
        Start();
        Click(Main + "Button HowTo");
        var fade = Scene.UI.transform.FindChild("Fade");
        Assert.True(Find("Panel Title Portrait/PanelGroup/Panel HowTo").activeSelf);
        // While HowTo is open, the shared Fade sprite dims the screen to 0.7 and its collider is
        // enabled so input behind the panel is caught.
        Assert.Equal(0.7f, fade.GetComponent<UIFilledSprite>().alpha, 3);
        Assert.True(fade.GetComponent<BoxCollider>().enabled);
        Click("Panel Title Portrait/PanelGroup/Panel HowTo/Button Close");
        Assert.False(Find("Panel Title Portrait/PanelGroup/Panel HowTo").activeSelf);
        // Closing HowTo clears the dim to 0, and CheckFadeOut stays false until DispFade(1) has
        // run for a frame.
        Assert.Equal(0f, fade.GetComponent<UIFilledSprite>().alpha);
        Assert.False(Scene.UI.CheckFadeOut());
        Scene.UI.DispFade(1f);
        Host.Frames(1);
        Assert.True(Scene.UI.CheckFadeOut());
        Click(Main + "Button SNS");
        Assert.True(Find("Panel Title Portrait/PanelGroup/Panel SNS").activeSelf);
        Click(Main + "Button Ranking");
        Reach(ApplicationManager.STATE.RANKING);
        Assert.True(Find("Panel Ranking Old").activeSelf);
    }

    [Fact]
    public void RecommendChecksTheNetworkAndTheMarket()
    {
        Start();
        Native.NetworkConnected = false;
        Click(Main + "Button Recommend");
        // With the network off, the Recommend button only shows the network error message.
        Assert.Equal(Scene.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE), Native.Shown.Last().Message);
        Native.NetworkConnected = true;
        // For this market, Recommend opens an external URL instead of the in-app panel.
        GameControllerBase.Market = GameControllerBase.MARKET.AU_ONE;
        Click(Main + "Button Recommend");
        Assert.StartsWith("http://ac.ebis.ne.jp/", Host.OpenedUrls.Last());
        // Flips away and back so the Google branch below runs after the main page has been left
        // and shown again.
        Drag(500, 200);
        Assert.Equal(-1280, GroupX, 0);
        Drag(200, 900);
        GameControllerBase.Market = GameControllerBase.MARKET.GOOGLE;
        Click(Main + "Button Recommend");
        Assert.True(Find("Panel RecommendApp").activeSelf);
        // While the recommend panel is open the banner loads the pickup list, and closing it
        // switches the banner back to the create URL.
        Assert.Contains("ads/pickuplist", Banner().Url);
        Click("Panel RecommendApp/Button Close");
        Assert.False(Find("Panel RecommendApp").activeSelf);
        Assert.Contains("ads/create", Banner().Url);
        Click(Main + "Button GameStart");
        Reach(ApplicationManager.STATE.ROBBY);
    }

    [Fact]
    public void AchievementsShowTheSignInNoticeBeforeTheFirstSignIn()
    {
        Start();
        Click(Main + "Button Achievement");
        // Before any sign-in the first click shows a notice, and the achievements screen is only
        // asked for 2.1 seconds later.
        Assert.Equal(Scene.UI.GetCommonMessage(Message.Common_msg.ACHIEVEMENT_MESSAGE), Native.Shown.Last().Message);
        Assert.Equal(0, GooglePlayGameService.GetInstance().AchievementsShown);
        Host.Seconds(2.1f);
        Assert.Equal(1, GooglePlayGameService.GetInstance().AchievementsShown);
        // Setting the GP_LOGINED preference under the save-version prefix marks a past sign-in, so
        // the next click opens achievements at once with no new native message.
        PlayerPrefs.SetInt(Property.SaveVersion() + "GP_LOGINED", 1);
        int shown = Native.Shown.Count;
        Click(Main + "Button Achievement");
        Assert.Equal(2, GooglePlayGameService.GetInstance().AchievementsShown);
        Assert.Equal(shown, Native.Shown.Count);
        // Escape on the title menu asks the native side to quit.
        Host.PressKey(KeyCode.Escape);
        Host.Frames(1);
        Assert.True(Native.QuitRequested);
    }

    [Fact]
    public void TheLobbyShowsTheCharacterAndUnlocksAchievementsFromLevels()
    {
        Start();
        // Character 2 is chosen, and its level in the array is 0, so the lobby shows level "0"
        // with the character_02 sprite.
        CustomSaveData.save_field.myCharacterID = 2;
        CustomSaveData.save_field.charactersLv = new[] { CharacterModel.MAX_LEVEL, 1, 0, 0, 3 };
        CustomSaveData.save_field.myHappyPoint = 42;
        // The installed package list is passed on to RewardManager when the lobby opens.
        Native.InstalledPackages.Add("com.whatsapp");
        Click(Main + "Button GameStart");
        Reach(ApplicationManager.STATE.ROBBY);
        Host.Frames(1);
        var sprite = Find("Panel Robby/Sprite Character");
        Assert.Equal("character_02", sprite.GetComponent<UISprite>().spriteName);
        Assert.Equal(new Vector3(120, 150, 1), sprite.transform.localScale);
        Assert.Equal(("0", "Breeze", "42"), (Text("Panel Robby/Label Level"), Text("Panel Robby/Label Name"), Text("Panel Robby/Label Coin")));
        Assert.Equal(new[] { "com.whatsapp" }, Singleton<RewardManager>.I.InstalledPackages);
        var unlocked = GooglePlayGameService.GetInstance().Unlocked;
        // Sorting makes the check independent of the order in which achievements were unlocked;
        // the expected set follows from the levels array alone.
        Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_1", "YOUR_ACHIEVEMENT_ID_4", "YOUR_ACHIEVEMENT_ID_FIRST_MAX_LEVEL" }, unlocked.OrderBy(u => u));
    }

    [Theory]
    [InlineData(SystemLanguage.English, CharacterModel.MAX_LEVEL, "LvMaxEffectEn")]
    [InlineData(SystemLanguage.English, 1, "UnlockEffectEn")]
    [InlineData(SystemLanguage.English, 3, "LvUpEffectEn")]
    [InlineData(SystemLanguage.Japanese, 3, "LvUpEffect")]
    public void LevelUpShowsItsEffectUntilTheTweenEnds(SystemLanguage language, int level, string effect)
    {
        // The lobby is entered directly and given a frame to build before OnLevelUp is called.
        Start(language: language);
        App.State.Change(ApplicationManager.STATE.ROBBY);
        Host.Frames(1);
        Scene.UI.Robby.OnLevelUp(level);
        // The effect prefab follows the level: MAX_LEVEL gives LvMax, 1 gives Unlock and any other
        // level gives LvUp, with an En suffix for English only.
        Assert.NotNull(Find("Panel Robby/" + effect + "(Clone)"));
        // Exactly one effect child is spawned, and it is removed from Panel Robby once its
        // 0.6-second tween is over.
        Assert.Equal(1, Find("Panel Robby").transform.Cast<Transform>().Count(t => t.name.Contains("Effect")));
        Host.Seconds(0.6f);
        Assert.DoesNotContain(Find("Panel Robby").transform.Cast<Transform>(), t => t.name.Contains("Effect"));
    }

    [Fact]
    public void TheFortuneScreenEndsInTheTitleMenu()
    {
        // Starting with this argument opens the fortune screen before the title.
        Start("DAY");
        Assert.True(Find("Panel FortuneTelling Portrait").activeSelf);
        Click("Panel FortuneTelling Portrait/Button Close");
        Reach(ApplicationManager.STATE.MENU);
        // After the fortune screen closes, the UI camera clears only depth.
        Assert.Equal(CameraClearFlags.Depth, Scene.UI.UICamera.camera.clearFlags);
        Assert.False(Find("Panel FortuneTelling Portrait").activeSelf);
    }
}
