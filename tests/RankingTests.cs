/*
 * Checks name registration, score sending and the two ranking screens against the stub server in
 * Scene.Server. Seed posts scores with chosen dates and track records and sets the player's local
 * record, so each list's order and marks can be predicted. The name is set by writing the input
 * label's text and clicking OK, which is what triggers the fetch; lists are then read row by row
 * from the grid items Item_00 and up. Server requests are checked as strings such as "GET
 * /ranking/get?name=...".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Name registration, sending scores and showing the ranking lists.</summary>
public class RankingTests : SceneTest
{
    /// <summary>
    /// Path prefix for the ranking page in the title carousel; the registration panel is a
    /// RegisterRanking clone under it.
    /// </summary>
    const string Page = "Panel Title Portrait/PanelGroup/Panel Ranking/";
    const string Register = Page + "Ranking/RegisterRanking(Clone)/";

    /// <summary>
    /// Writes the name into the input label directly instead of typing, then clicks the centred OK
    /// button used in register mode.
    /// </summary>
    void Type(string name)
    {
        Find(Register + "Input/Label").GetComponent<UILabel>().text = name;
        Click(Register + "Button OK Center");
    }

    void Seed()
    {
        // p1 is posted with track record 4, and "old" is dated eight days back so it is left out
        // of the weekly list but kept in the top list.
        Scene.Server.Post("p1", 900, 4, DateTime.Now);
        Scene.Server.Post("p2", 500, 0, DateTime.Now);
        Scene.Server.Post("old", 950, 0, DateTime.Now.AddDays(-8));
        // The player's local best and ranking point are both 600, with track record RANK_03, so
        // the player's row lands between p1 at 900 and p2 at 500.
        CustomSaveData.save_field.highestDistance = 600;
        SaveData.SystemSaveData.CurrentRankingPoint = 600;
        SaveData.SystemSaveData.TrackRecord = SaveData.TRACK_RECORD.RANK_03;
    }

    /// <summary>
    /// Grid items are named Item_00, Item_01 and so on; only the Rank label sits one level deeper,
    /// under /Rank.
    /// </summary>
    string Row(int i, string label) { return Text(Page + "Ranking List/DraggablePanel/Grid/Item_" + i.ToString("D2") + (label == "Rank" ? "/Rank" : "") + "/Label " + label); }

    [Fact]
    public void ANameIsAskedForOnTheRankingPageAndOnlyLettersAndDigitsPass()
    {
        Start();
        Host.Frames(2);
        // In register mode only the centred OK is shown; the OK, Cancel and Background used in
        // result mode stay hidden.
        Assert.Equal((true, false, false, false), (Find(Register + "Button OK Center").activeSelf, Find(Register + "Button OK").activeSelf, Find(Register + "Button Cancel").activeSelf, Find(Register + "Background").activeSelf));
        Assert.False(Find(Page + "Ranking List").activeSelf);
        // An empty name, one with an underscore and one with a surrogate-pair character are each
        // refused.
        foreach (var bad in new[] { "", "abc_1", "ab\uD83D\uDE00" })
        {
            // The alert is closed first so that each refused name has to open it again.
            Scene.UI.NameAlert.Close();
            Type(bad);
            Assert.True(Scene.UI.NameAlert.gameObject.activeSelf, bad);
            SaveData.Load();
            Assert.Equal("", SaveData.SystemSaveData.UserName);
        }
        Type("abc123");
        SaveData.Load();
        Assert.Equal("abc123", SaveData.SystemSaveData.UserName);
        // A valid name is saved, closes the registration panel, shows the list and fetches the
        // ranking for that name.
        Assert.False(Find(Register.TrimEnd('/')).activeSelf);
        Assert.True(Find(Page + "Ranking List").activeSelf);
        Assert.Contains("GET /ranking/get?name=abc123", Scene.Server.Requests);
        Host.Frames(1);
        Assert.Equal("abc123", Text(Page + "Label Name"));
    }

    [Fact]
    public void InResultModeCancelClosesThePanelAndCallsBack()
    {
        Start();
        Host.Frames(2);
        var register = Find(Register.TrimEnd('/')).GetComponent<UIRegisterRanking>();
        bool called = false;
        // SetMode(false) switches to result mode, where OK, Cancel and Background are shown
        // instead of the centred OK.
        register.SetMode(false);
        register.SetActionPushCancelButton(() => called = true);
        Assert.Equal((false, true, true, true), (Find(Register + "Button OK Center").activeSelf, Find(Register + "Button OK").activeSelf, Find(Register + "Button Cancel").activeSelf, Find(Register + "Background").activeSelf));
        Click(Register + "Button Cancel");
        Assert.True(called);
        Assert.False(register.gameObject.activeSelf);
    }

    [Fact]
    public void SentScoresComeBackRankedWithThePlayersRowMarked()
    {
        Start();
        Seed();
        SaveData.SystemSaveData.UserName = "abc123";
        CustomSaveData.save_field.myCharacterID = 1;
        // The score is sent under the name, and the name is then cleared so the ranking page asks
        // for it again and fetches when it is entered.
        App.Ranking.sendData();
        SaveData.SystemSaveData.UserName = "";
        Host.Frames(2);
        Type("abc123");
        Host.Frames(1);
        // Rows sort by score: old 950, p1 900, the player at 600 and p2 500; the player's name and
        // score are wrapped in [000000] colour tags.
        Assert.Equal(new[] { "old", "p1", "[000000]abc123[-]", "p2" }, Enumerable.Range(0, 4).Select(i => Row(i, "Name")));
        Assert.Equal(new[] { "1.", "2.", "3.", "4." }, Enumerable.Range(0, 4).Select(i => Row(i, "Rank")));
        Assert.Equal("[000000]600[-]", Row(2, "Score"));
        // Only four entries exist, so Item_04 is hidden.
        Assert.False(Find(Page + "Ranking List/DraggablePanel/Grid/Item_04").activeSelf);
        // Each row shows its own track record: rank_04 for p1, as posted, and rank_03 for the
        // player, from the local record.
        Assert.True(Find(Page + "Ranking List/DraggablePanel/Grid/Item_01/Sprite (rank_04)").activeSelf);
        Assert.True(Find(Page + "Ranking List/DraggablePanel/Grid/Item_02/Sprite (rank_03)").activeSelf);
        Assert.Equal(new Color(82f, 193f, 255f), Find(Page + "Ranking List/DraggablePanel/Grid/Item_01/Sprite Background").GetComponent<UISprite>().color);
        Assert.Equal(("[FFFFFF]3.[-]", "600m", "character_01"), (Text(Page + "Label Rank"), Text(Page + "Label Score"), Find(Page + "Sprite Character").GetComponent<UISprite>().spriteName));
        // The grid always holds 100 item objects, with the unused ones hidden.
        Assert.Equal(100, Find(Page + "Ranking List/DraggablePanel/Grid").transform.childCount);

        var mine = new RankingData { rank = 1000, name = "abc123", score = "600" };
        // Rank 1000 is shown as Unranked.
        Scene.UI.Ranking.UpdateRanking(ref mine, null, new List<RankingData>(), null, 0);
        Assert.Equal("[FFFFFF]Unranked[-]", Text(Page + "Label Rank"));
    }

    [Fact]
    public void TheRankingScreenShowsWeeklyTopAndOwnListsByTab()
    {
        Start();
        Seed();
        SaveData.SystemSaveData.UserName = "abc123";
        App.Ranking.sendData();
        Click("Panel Title Portrait/PanelGroup/Panel Main/Button Ranking");
        Reach(ApplicationManager.STATE.RANKING);
        Host.Frames(3);
        const string Old = "Panel Ranking Old/";
        string row(int i) { return Text(Old + "DraggablePanel/Grid/Item_" + i.ToString("D2") + "/Label Name"); }
        // The weekly tab opens first and leaves out "old", so only three rows are filled.
        Assert.Equal(new[] { "p1", "[000000]abc123[-]", "p2" }, Enumerable.Range(0, 3).Select(row));
        Assert.False(Find(Old + "DraggablePanel/Grid/Item_03").activeSelf);
        Assert.EndsWith("[FFFFFF]abc123[-]", Text(Old + "Label Name"));
        Assert.EndsWith("[FFFFFF]3.[-]", Text(Old + "Label Rank"));
        Assert.EndsWith("[FFFFFF]600[-]", Text(Old + "Label HighScore"));
        Assert.True(Find(Old + "Panel Middle/Icon/Sprite (rank_03)").activeSelf);
        Assert.True(Find(Old + "Tab WeeklyButton/On").activeSelf);

        // The top tab includes the eight-day-old score, which puts "old" first.
        Click(Old + "Tab TopLankerButton");
        Assert.Equal(new[] { "old", "p1", "[000000]abc123[-]", "p2" }, Enumerable.Range(0, 4).Select(row));
        Assert.Equal((true, false), (Find(Old + "Tab TopLankerButton/On").activeSelf, Find(Old + "Tab WeeklyButton/On").activeSelf));
        Scene.Server.Post("p0", 990, 0, DateTime.Now);
        for (int i = 0; i < 6; i++) { Scene.Server.Post("low" + i, 10 + i, 0, DateTime.Now); }
        // After one more high score and six low ones, the own tab shows 9 of the 11 entries, with
        // the player on the fourth row.
        App.Ranking.getData();
        Host.Frames(1);
        Click(Old + "Tab MyRankingButton");
        Assert.Equal("[000000]abc123[-]", row(3));
        Assert.Equal(9, Enumerable.Range(0, 100).Count(i => Find(Old + "DraggablePanel/Grid/Item_" + i.ToString("D2")).activeSelf));

        // The old screen shows Unranked for rank 10000.
        var mine = new RankingData { rank = 10000 };
        UnityEngine.Object.FindObjectOfType<UIRankingOld>().UpdateRanking(ref mine, null, null, null, 0);
        Assert.EndsWith("Unranked[-]", Text(Old + "Label Rank"));

        Click(Old + "Button Close");
        Reach(ApplicationManager.STATE.MENU);
        Assert.False(Find("Panel Ranking Old").activeSelf);
    }

    [Fact]
    public void OfflineTheServerIsNotAskedAndAFailedFetchIsTriedAgainOnTheNextOpen()
    {
        Start();
        Scene.Server.Post("p1", 900, 0, DateTime.Now);
        Host.Frames(2);
        Native.NetworkConnected = false;
        // With no network, entering the name shows the title, message and button texts of the
        // network error, and no ranking request is sent.
        Type("abc123");
        var common = new[] { Message.Common_msg.RANKING_NETWORK_ERROR_TITLE, Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE, Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION }.Select(Scene.UI.GetCommonMessage).ToArray();
        Assert.Equal((common[0], common[1], common[2]), Native.Shown.Last());
        Assert.DoesNotContain(Scene.Server.Requests, r => r.Contains("/ranking/"));
        Native.NetworkConnected = true;
        // The first reopen goes to the down/ path on the stub server; ApiUrl is put back after
        // that pass, so the second reopen loads the list.
        Property.ApiUrl = Scene.Server.Url + "down/";
        for (int open = 0; open < 2; open++)
        {
            App.State.Change(ApplicationManager.STATE.ROBBY);
            Reach(ApplicationManager.STATE.ROBBY);
            App.State.Change(ApplicationManager.STATE.MENU);
            Reach(ApplicationManager.STATE.MENU);
            Host.Frames(2);
            Property.ApiUrl = Scene.Server.Url;
        }
        Assert.Contains("GET /down/ranking/get?name=abc123", Scene.Server.Requests);
        // The row from the second open proves a failed fetch is tried again on the next visit.
        Assert.Equal("p1", Row(0, "Name"));
    }

    [Fact]
    public void TheRankingScreenLightsTheServersTrackRecordAndReusedRowsLoseTheirTint()
    {
        Start();
        SaveData.SystemSaveData.UserName = "abc123";
        for (int i = 0; i < 8; i++) { Scene.Server.Post("p" + i, 900 - i, 0, DateTime.Now); }
        // The server holds track record 5 for the player, which differs from the local record.
        Scene.Server.Post("abc123", 600, 5, DateTime.Now);
        Click("Panel Title Portrait/PanelGroup/Panel Main/Button Ranking");
        Reach(ApplicationManager.STATE.RANKING);
        Host.Frames(3);
        const string Old = "Panel Ranking Old/";
        Assert.True(Find(Old + "Panel Middle/Icon/Sprite (rank_05)").activeSelf);
        SaveData.Load();
        // The record from the server is shown as rank_05 and saved locally.
        Assert.Equal(SaveData.TRACK_RECORD.RANK_05, SaveData.SystemSaveData.TrackRecord);
        Click(Old + "Tab MyRankingButton");
        // The own tab starts at rank 4 with the player ninth, and a row that was tinted for the
        // player before being reused is white again.
        Assert.Equal("4.", Text(Old + "DraggablePanel/Grid/Item_00/Rank/Label Rank"));
        Assert.Equal(Color.white, Find(Old + "DraggablePanel/Grid/Item_00/Sprite Background").GetComponent<UISprite>().color);
    }
}
