/*
 * Checks the result screen after a run and the star, rank and game-over result panels. RunTo
 * forces a run to end: it starts from the lobby, can trigger a coin pickup, moves the runner to a
 * given x and nearly empties its stamina, then waits for the result count-up. Saved totals,
 * achievements, tracked pages and ranking requests are read afterwards. Whether a score is sent
 * depends on whether SaveData holds a user name when the run ends.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The result screen after a run, and the result panels.</summary>
public class ResultTests : SceneTest
{
    /// <summary>
    /// Path prefix for the result panel.
    /// </summary>
    const string Result = "Panel Result/";

    /// <summary>A run from the lobby that ends at the distance with the coins picked up.</summary>
    void RunTo(float distance, bool coin = false)
    {
        // Marks the tutorial done so no tutorial panel stops time during the run.
        CustomSaveData.save_field.HasFinishedTutorial = true;
        if (Scene.CurrentState != ApplicationManager.STATE.ROBBY) { App.State.Change(ApplicationManager.STATE.ROBBY); }
        Click("Panel Robby/Button Start");
        Reach(ApplicationManager.STATE.GAME);
        Host.Frames(3);
        var runner = Scene.Game.CurrentCharacter;
        // Sends OnTriggerEnter2D to the runner's Ball child with the collider named Coin5, which
        // counts as picking that coin up.
        if (coin) { runner.transform.FindChild("Ball").gameObject.SendMessage("OnTriggerEnter2D", Object.FindObjectsOfType(typeof(Collider2D)).Cast<Collider2D>().First(c => c.name == "Coin5")); }
        // The runner's x position becomes the run distance.
        runner.transform.position = new Vector3(distance, 0, 0);
        // Sets the private m_CurrentStamina to 0.01 so the run ends almost at once at that
        // distance.
        Host.Set(runner, "m_CurrentStamina", 0.01f);
        Reach(ApplicationManager.STATE.RESULT);
        // 3.1 seconds lets the result count-up finish before any label is read.
        Host.Seconds(3.1f);
    }

    [Fact]
    public void TheResultCountsUpSavesAndOffersRetryOrLobby()
    {
        Start();
        RunTo(600, coin: true);
        // The coin gives 5 points, and a first 600 run is a new record, shown with the English
        // sprite.
        Assert.Equal(("600", "5"), (Text(Result + "Label Distance"), Text(Result + "None Bonus/Label HappyPoint")));
        Assert.True(Find(Result + "Sprite m_NewRecord_en").activeSelf);
        Assert.False(Find(Result + "Sprite m_NewRecord").activeSelf);
        // Regeneration follows total distance: 600 shows 0.60, and after a 200 run the total of
        // 800 shows 0.80 with a diff of 0.20.
        Assert.Equal(("0.60", "+ 0.60"), (Text(Result + "Label EarthRegeneration"), Text(Result + "Label EarthRegenerationDiff")));
        Assert.Equal("sound:RESULT", Host.Played.Last(p => p.StartsWith("sound:")));
        Assert.Contains("/S/600", Native.TrackedPages);
        // In English the retry label is scaled to 30.
        Assert.Equal(new Vector3(30, 30, 1), Find(Result + "Button Retry/Label").transform.localScale);
        SaveData.Load();
        CustomSaveData.Load();
        Assert.Equal((1, 5, 600, 600), (SaveData.SystemSaveData.PlayCount, CustomSaveData.save_field.myHappyPoint, CustomSaveData.save_field.totalDistance, CustomSaveData.save_field.highestDistance));
        // With no user name the score is saved but not sent to the ranking.
        Assert.DoesNotContain(Scene.Server.Requests, r => r.Contains("ranking/send"));

        Click(Result + "Button Retry");
        Reach(ApplicationManager.STATE.GAME);
        Assert.False(Find("Panel Result").activeSelf);
        App.State.Change(ApplicationManager.STATE.ROBBY);
        RunTo(200);
        Assert.Equal(("200", "0"), (Text(Result + "Label Distance"), Text(Result + "None Bonus/Label HappyPoint")));
        Assert.False(Find(Result + "Sprite m_NewRecord_en").activeSelf);
        Assert.Equal(("0.80", "+ 0.20"), (Text(Result + "Label EarthRegeneration"), Text(Result + "Label EarthRegenerationDiff")));
        Click(Result + "Button Robby");
        Reach(ApplicationManager.STATE.ROBBY);
        // The lobby shows 5 coins, which is the total of both runs, since the second run had no
        // coin.
        Assert.Equal("5", Text("Panel Robby/Label Coin"));
    }

    [Fact]
    public void ABonusCharacterShowsItsBonusAndTheFlooredTotal()
    {
        Start(language: SystemLanguage.Japanese);
        // Character 4 has a bonus: 5 coins with a 50 bonus gives 7.5, floored to 7, which is both
        // shown and saved.
        CustomSaveData.save_field.myCharacterID = 4;
        RunTo(100, coin: true);
        Assert.True(Find(Result + "With Bonus").activeSelf);
        Assert.Equal(("character_04", "50", "7"), (Find(Result + "With Bonus/Sprite Character").GetComponent<UISprite>().spriteName, Text(Result + "With Bonus/Label Bonus"), Text(Result + "With Bonus/Label Total")));
        Assert.True(Find(Result + "With Bonus/Label Total").activeSelf);
        Assert.True(Find(Result + "Sprite m_NewRecord").activeSelf);
        Assert.Equal(7, CustomSaveData.save_field.myHappyPoint);
        Assert.Equal(Vector3.one, Find(Result + "Button Retry/Label").transform.localScale);
    }

    [Fact]
    public void AchievementsFollowDistancePlaysAndRegeneration()
    {
        Start();
        SaveData.SystemSaveData.PlayCount = 99;
        CustomSaveData.save_field.totalDistance = 48000;
        RunTo(1600);
        var unlocked = GooglePlayGameService.GetInstance().Unlocked;
        // PlayCount 99 becomes 100 and total distance 48000 plus 1600 gives 49600, which at the
        // 600-to-0.60 scale above is past 30. Only IDs starting with ACH are compared.
        Assert.Equal(new[] { "ACHIEVEMENT_ID_DISTANCE_1000", "ACHIEVEMENT_ID_DISTANCE_1500", "ACHIEVEMENT_ID_PLAY_1", "ACHIEVEMENT_ID_PLAY_100",
            "ACHIEVEMENT_ID_REGENERATION_10", "ACHIEVEMENT_ID_REGENERATION_30" }, unlocked.Where(u => u.StartsWith("ACH")).OrderBy(u => u));
        CustomSaveData.save_field.totalDistance = 1000000;
        // One million would be 1000 at that scale, so 100 is the ceiling of the rate.
        Assert.Equal(100f, Scene.Game.GetEarthRegenerationRateAtFloat());
    }

    [Fact]
    public void WithANameTheScoreIsSentAndTheRankingPageFetchesAgain()
    {
        Start();
        SaveData.SystemSaveData.UserName = "abc";
        Host.Frames(2);
        RunTo(300);
        // With a name set, the run's distance becomes the ranking point and a POST is sent.
        Assert.Equal(300, SaveData.SystemSaveData.CurrentRankingPoint);
        Assert.Contains("POST /ranking/send", Scene.Server.Requests);
        int fetches = Scene.Server.Requests.Count(r => r.StartsWith("GET /ranking/get"));
        App.State.Change(ApplicationManager.STATE.MENU);
        // Going back to the menu fetches the ranking again exactly once.
        Assert.Equal(fetches + 1, Scene.Server.Requests.Count(r => r.StartsWith("GET /ranking/get")));
    }

    [Fact]
    public void ResultPanelsPickTheirLayoutCaptionAndButtons()
    {
        Start();
        SaveData.SystemSaveData.UserName = "abc";
        var star = Scene.UI.CreateResult("123", 2, true);
        Assert.Equal((true, false, "123"), (Find("Panel ResultClear(Clone)/Panel Star").activeSelf, Find("Panel ResultClear(Clone)/Panel Rank").activeSelf, Text("Panel ResultClear(Clone)/Panel Middle/Label Score")));
        Assert.True(Find("Panel ResultClear(Clone)/Sprite HighScore").activeSelf);
        // CreateResult with the star layout sets the ranking point to ERROR_SCORE and sends
        // nothing.
        Assert.Equal(RankingController.ERROR_SCORE, SaveData.SystemSaveData.CurrentRankingPoint);
        Assert.DoesNotContain("POST /ranking/send", Scene.Server.Requests);
        star.Close();
        Host.Frames(1);
        // Adding this package to the installed list makes the rank layout show Button Line.
        Native.InstalledPackages.Add("jp.naver.line.android");
        Scene.UI.CreateResult("45", "7");
        const string Panel = "Panel ResultClear(Clone)/";
        Assert.Equal((false, true, "7", "STAGE CLEAR"), (Find(Panel + "Panel Star").activeSelf, Find(Panel + "Panel Rank").activeSelf, Text(Panel + "Panel Rank/Label Rank"), Text(Panel + "Panel Middle/Label StageClear")));
        Assert.True(Find(Panel + "Panel Rank/Button Line").activeSelf);
        Assert.False(Find(Panel + "Sprite HighScore").activeSelf);
        Click(Panel + "Panel Background/Button SNS");
        // The SNS button opens the SNS menu in result mode.
        Assert.True(Scene.UI.SNSMenu.gameObject.activeInHierarchy && Scene.UI.SNSMenu.ResultMode);
        Scene.UI.SNSMenu.Close();
        Click(Panel + "Panel Rank/Button Title");
        Reach(ApplicationManager.STATE.MENU);
        Host.Frames(2);
        // Leaving for the title removes the result panel clone from Anchor Center.
        Assert.Null(Scene.UI.transform.FindChild("Anchor Center/Panel ResultClear(Clone)"));

        RunTo(50);
        Scene.UI.CreateOver();
        Assert.Equal("GAME OVER", Text("Panel GameOver(Clone)/Panel Middle/Label StageClear"));
        Click("Panel GameOver(Clone)/Panel Rank/Button Retry");
        Reach(ApplicationManager.STATE.GAME);
        Host.Frames(1);
        Assert.Null(Scene.UI.transform.FindChild("Anchor Center/Panel GameOver(Clone)"));
        // The send checked here comes from the named run to 50 that ended just before the
        // game-over panel.
        Assert.Contains("POST /ranking/send", Scene.Server.Requests);
    }

    [Fact]
    public void NextStartsANewRunAndStageSelectGoesToTheLobby()
    {
        Start();
        RunTo(80);
        var first = Scene.Game.CurrentCharacter;
        Scene.UI.CreateResult("80", 1);
        // Next starts a new run: the state stays GAME, the runner object is replaced and the panel
        // is removed.
        Click("Panel ResultClear(Clone)/Panel Star/Button Next Icon");
        Host.Frames(3);
        Assert.Equal(ApplicationManager.STATE.GAME, Scene.CurrentState);
        Assert.NotSame(first, Scene.Game.CurrentCharacter);
        Assert.Null(Scene.UI.transform.FindChild("Anchor Center/Panel ResultClear(Clone)"));
        Scene.UI.CreateResult("0", 1);
        Click("Panel ResultClear(Clone)/Panel Star/Button StageSelect Icon");
        Reach(ApplicationManager.STATE.ROBBY);
    }
}
