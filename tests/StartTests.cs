/*
 * Starts the app in each interstitial mode and several device languages. It checks the first
 * state, the title texts and logo sprite, the startup ad request and the UI camera's clear flags.
 * The DAY case restarts twice without clearing the save: the fortune screen shows once per date
 * under DAY, and again under ALWAYS.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Start-up: interstitial mode, messages of the device language, first state.</summary>
public class StartTests : SceneTest
{
    [Fact]
    public void DisableOpensTheTitleMenuWithEnglishTexts()
    {
        Start("DISABLE");
        Assert.Equal(ApplicationManager.STATE.MENU, Scene.CurrentState);
        Host.Frames(2);
        Assert.True(Find("Panel Title Portrait").activeInHierarchy);
        Assert.Equal("title_en", Find("Panel Title Portrait/Logo").GetComponent<UISlicedSprite>().spriteName);
        Assert.Equal("SFX", Text("Panel Title Portrait/PanelGroup/Panel Sound/Label SE"));
        Assert.Equal("[FFFFFF]Unranked[-]", Text("Panel Title Portrait/PanelGroup/Panel Ranking/Label Rank"));
        // The startup ad check carries the app id, the portrait window and the market in its
        // query.
        Assert.Contains(Scene.Server.Requests, r => r.StartsWith("GET /ads/intchk?app=com.example.runner&window=portrait&market=google"));
        Assert.Equal(UnityEngine.CameraClearFlags.Depth, Scene.UI.UICamera.camera.clearFlags);
        NoErrors();

        // A null mode ends in the menu, the same as DISABLE.
        Start(null);
        Assert.Equal(ApplicationManager.STATE.MENU, Scene.CurrentState);
    }

    [Fact]
    public void WithoutNetworkTheServerIsNotAskedAndTheMenuOpens()
    {
        // Calls GameScene.Start directly and cuts the network straight after. No intchk request is
        // made, and the menu still opens.
        Scene = GameScene.Start("ALWAYS");
        Native.NetworkConnected = false;
        Reach(ApplicationManager.STATE.MENU);
        Assert.DoesNotContain(Scene.Server.Requests, r => r.Contains("intchk"));
    }

    [Fact]
    public void DayOpensTheFortuneScreenOncePerDay()
    {
        Start("DAY");
        Assert.Equal(ApplicationManager.STATE.FORTUNETELLING, Scene.CurrentState);
        Assert.Equal(UnityEngine.CameraClearFlags.Color, Scene.UI.UICamera.camera.clearFlags);
        // The saved play date becomes today, which is why the next DAY start goes to the menu.
        Assert.Equal(DateTime.Now.Date, SaveData.SystemSaveData.OldPlayDate.Date);

        Start("DAY", clearSave: false);
        Assert.Equal(ApplicationManager.STATE.MENU, Scene.CurrentState);

        Start("ALWAYS", clearSave: false);
        Assert.Equal(ApplicationManager.STATE.FORTUNETELLING, Scene.CurrentState);
    }

    [Theory]
    [InlineData(SystemLanguage.Japanese, "スタート")]
    [InlineData(SystemLanguage.Korean, "시작")]
    [InlineData(SystemLanguage.Chinese, "开始")]
    [InlineData(SystemLanguage.French, "Start")]
    public void MessagesComeInTheDeviceLanguage(SystemLanguage language, string start)
    {
        Start("DISABLE", language);
        Assert.Equal(start, Scene.UI.GetCommonMessage(Message.Common_msg.GAMESTART));
        // Only Japanese uses the logo sprite without the _en suffix, and French falls back to the
        // English word Start.
        Assert.Equal(language == SystemLanguage.Japanese ? "title" : "title_en", Find("Panel Title Portrait/Logo").GetComponent<UISlicedSprite>().spriteName);
    }
}
