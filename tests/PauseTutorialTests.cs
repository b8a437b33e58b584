/*
 * Covers the pause menu and the tutorial during a run, reached by the Run helper through the
 * title, the lobby and Start. The back key is simulated with Escape, and pausing is judged from
 * Time.timeScale and from whether the runner's CurrentDistance changes over simulated seconds. The
 * tutorial flag in CustomSaveData must be set before the run begins, because the run decides then
 * whether a tutorial panel appears. Market and network flags on GameControllerBase and Native
 * decide which branch the pause menu's recommend and policy buttons take.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pause menu and the tutorial during a run.</summary>
public class PauseTutorialTests : SceneTest
{
    /// <summary>
    /// Shared path prefix for the pause menu; its normal buttons sit under Panel Button and the
    /// stage-select layout under Panel Button StageSelect.
    /// </summary>
    const string Pause = "Panel Pause Menu Portrait/";

    /// <summary>
    /// Sets the tutorial flag before the lobby Start click, because the run reads it when it
    /// begins, then gives the run three frames to spawn its character.
    /// </summary>
    void Run(bool tutorialDone = true)
    {
        Start();
        CustomSaveData.save_field.HasFinishedTutorial = tutorialDone;
        Click("Panel Title Portrait/PanelGroup/Panel Main/Button GameStart");
        Reach(ApplicationManager.STATE.ROBBY);
        Click("Panel Robby/Button Start");
        Reach(ApplicationManager.STATE.GAME);
        Host.Frames(3);
    }

    /// <summary>
    /// One frame after the key press lets the pause menu handle the back key before anything is
    /// checked.
    /// </summary>
    void Escape()
    {
        Host.PressKey(KeyCode.Escape);
        Host.Frames(1);
    }

    [Fact]
    public void BackKeyPausesTheRunAndCloseResumesIt()
    {
        Run();
        Host.Seconds(0.5f);
        Escape();
        // Pausing sets timeScale to 0 and shows the normal button layout, not the stage-select
        // one.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Find(Pause + "Panel Button").activeSelf);
        Assert.False(Find(Pause + "Panel Button StageSelect").activeSelf);
        // The distance is read while paused and again a second later; equal values show the runner
        // is frozen.
        float x = Scene.Game.CurrentCharacter.CurrentDistance;
        Host.Seconds(1);
        Assert.Equal(x, Scene.Game.CurrentCharacter.CurrentDistance);
        Click(Pause + "Panel Front/Button Close");
        Assert.False(Find("Panel Pause Menu Portrait").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Host.Seconds(0.5f);
        // After half a second of resumed play the runner must have gone more than 10 units past
        // the paused distance.
        Assert.True(Scene.Game.CurrentCharacter.CurrentDistance > x + 10);
        Assert.False(Scene.UI.PauseMenu.ButtonLock);
        NoErrors();
    }

    [Fact]
    public void RetryRestartsTheRunAndLobbyEndsIt()
    {
        Run();
        Host.Seconds(1);
        var first = Scene.Game.CurrentCharacter;
        Escape();
        Click(Pause + "Panel Button/Button Retry");
        Host.Frames(3);
        // Retry replaces the runner object, so its distance starts again near zero while the state
        // stays GAME.
        Assert.NotEqual(first, Scene.Game.CurrentCharacter);
        Assert.True(Scene.Game.CurrentCharacter.CurrentDistance < 5);
        Assert.Equal((1f, ApplicationManager.STATE.GAME), (Time.timeScale, Scene.CurrentState.Value));
        Assert.False(Find("Panel Pause Menu Portrait").activeSelf);
        Escape();
        Click(Pause + "Panel Button/Button Robby");
        Reach(ApplicationManager.STATE.ROBBY);
        Host.Frames(2);
        Assert.Null(Scene.Game.CurrentCharacter);
        Assert.False(Find("Panel HUD").activeSelf);
        // Only the last entry starting with Fade is compared, since other sounds and effects are
        // logged in the same Played list.
        Assert.Equal("Fade:FadeIn", Host.Played.Last(p => p.StartsWith("Fade")));
    }

    [Fact]
    public void TheStageSelectLayoutLeadsToTheTitleOrTheLobby()
    {
        Run();
        // UseStageSelect switches the pause menu to its second layout, which has Title and
        // StageSelect buttons instead.
        Scene.Game.UseStageSelect = true;
        Escape();
        Assert.False(Find(Pause + "Panel Button").activeSelf);
        Click(Pause + "Panel Button StageSelect/Button StageSelect");
        Reach(ApplicationManager.STATE.ROBBY);
        Click("Panel Robby/Button Start");
        Reach(ApplicationManager.STATE.GAME);
        Escape();
        Click(Pause + "Panel Button StageSelect/Button Title");
        Reach(ApplicationManager.STATE.MENU);
        Host.Frames(2);
        Assert.False(Find("Panel Pause Menu Portrait").activeSelf);
    }

    [Fact]
    public void HowToRecommendAndPolicyOpenFromThePauseMenuAndCloseBackToIt()
    {
        Run();
        Escape();
        var fade = Scene.UI.transform.FindChild("Fade").GetComponent<UIFilledSprite>();
        Click(Pause + "Panel Button/HowTo");
        // HowTo from the pause menu uses the same HowTo panel and 0.7 dim as the title, so it is
        // checked with activeInHierarchy.
        Assert.Equal((true, 0.7f), (Scene.UI.HowTo.gameObject.activeInHierarchy, fade.alpha));
        Click("Panel HowTo/Button Close");
        Assert.Equal((false, 0f), (Scene.UI.HowTo.gameObject.activeSelf, fade.alpha));
        // Closing HowTo only hides it; the title's HowTo panel still exists afterwards.
        Assert.NotNull(Find("Panel Title Portrait/PanelGroup/Panel HowTo"));

        Native.NetworkConnected = false;
        Click(Pause + "Panel Button/RecommendApplication");
        Click(Pause + "Panel Button/Pricy");
        // With no network, both RecommendApplication and Pricy show the same network error, so the
        // message appears twice.
        Assert.Equal(2, Native.Shown.Count(m => m.Message == Scene.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE)));
        Native.NetworkConnected = true;
        GameControllerBase.Market = GameControllerBase.MARKET.T_STORE;
        Click(Pause + "Panel Button/RecommendApplication");
        Assert.Equal("http://m.storepartner.example/", Host.OpenedUrls.Last());
        GameControllerBase.Market = GameControllerBase.MARKET.GOOGLE;
        Click(Pause + "Panel Button/RecommendApplication");
        Assert.True(Find("Panel RecommendApp").activeSelf);
        Click("Panel RecommendApp/Button Close");
        Assert.False(Find("Panel RecommendApp").activeSelf);
        Click(Pause + "Panel Button/Pricy");
        // The privacy policy opens in a WebViewObject at POLICY_URL with the app name as a query
        // value.
        Assert.Equal(UIPrivacyPolicy.POLICY_URL + "?app=com.example.runner", Object.FindObjectOfType<WebViewObject>().Url);
        Click("Panel PrivacyPolicy/Button Close");
        Assert.False(Find("Panel PrivacyPolicy").activeSelf);
        // After each sub-panel has closed, the pause menu is still open and its ButtonLock is
        // cleared again.
        Assert.False(Scene.UI.PauseMenu.ButtonLock);
        Assert.True(Find("Panel Pause Menu Portrait").activeSelf);
    }

    [Fact]
    public void TheTutorialShowsOnePanelPerRunUntilTheThirdIsClosed()
    {
        Run(tutorialDone: false);
        // Each pass through the loop is one run, which shows the tutorial panel with that number
        // and nothing else.
        for (int panel = 1; panel <= 3; panel++)
        {
            var tutorial = Find("Panel Tutorial Portrait");
            Assert.True(tutorial.activeSelf);
            Assert.Equal(panel.ToString(), Text("Panel Tutorial Portrait/Label Number"));
            var sprites = Enumerable.Range(0, 3).Select(i => Find("Panel Tutorial Portrait/Sprite Panel" + i)).ToArray();
            Assert.Equal(new[] { panel == 1, panel == 2, panel == 3 }, sprites.Select(s => s.activeSelf));
            // English uses the bg_howto_en_0N sprites, with N from 0 to 2 for panels 1 to 3.
            Assert.Equal("bg_howto_en_0" + (panel - 1), sprites[panel - 1].GetComponent<UISprite>().spriteName);
            Assert.Equal(new Vector3(600, 800, 1), sprites[panel - 1].transform.localScale);
            // While a tutorial panel is up, time is stopped.
            Assert.Equal(0f, Time.timeScale);
            // The panel slides in from below: its y starts between -800 and -100 and reaches 0
            // within 0.3 seconds.
            Assert.InRange(tutorial.transform.localPosition.y, -800f, -100f);
            Host.Seconds(0.3f);
            Assert.Equal(0f, tutorial.transform.localPosition.y, 0);
            Click("Panel Tutorial Portrait/Button Close");
            Assert.Equal(1f, Time.timeScale);
            // Only closing the third panel sets HasFinishedTutorial.
            Assert.Equal(panel == 3, CustomSaveData.save_field.HasFinishedTutorial);
            Escape();
            // Retry starts the next run, which shows the next panel.
            Click(Pause + "Panel Button/Button Retry");
            Host.Frames(2);
        }
        // Reloading shows the finished flag was saved, and the following run shows no tutorial.
        CustomSaveData.Load();
        Assert.True(CustomSaveData.save_field.HasFinishedTutorial);
        Assert.False(Find("Panel Tutorial Portrait").activeSelf);
    }

    [Fact]
    public void ClosingThePauseMenuOverATutorialPanelKeepsTimeStopped()
    {
        Run(tutorialDone: false);
        Host.Seconds(0.3f);
        Escape();
        // Closing the pause menu over an open tutorial panel leaves timeScale at 0; only closing
        // the tutorial resumes the run.
        Click(Pause + "Panel Front/Button Close");
        float x = Scene.Game.CurrentCharacter.CurrentDistance;
        Host.Seconds(0.5f);
        Assert.Equal((0f, x), (Time.timeScale, Scene.Game.CurrentCharacter.CurrentDistance));
        Click("Panel Tutorial Portrait/Button Close");
        Host.Seconds(0.5f);
        Assert.True(Scene.Game.CurrentCharacter.CurrentDistance > x + 10);
    }

    [Fact]
    public void JapaneseTutorialPanelsKeepTheirSprites()
    {
        Start(language: SystemLanguage.Japanese);
        // The game state is entered directly in Japanese, where the panel keeps the bg_howto_00
        // sprite without the en part.
        App.State.Change(ApplicationManager.STATE.GAME);
        Host.Frames(2);
        Assert.Equal("bg_howto_00", Find("Panel Tutorial Portrait/Sprite Panel0").GetComponent<UISprite>().spriteName);
    }
}
