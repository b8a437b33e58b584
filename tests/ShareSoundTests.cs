/*
 * Checks the share panel and the sound switches on the title screen by clicking them. The share
 * tests preset save data and the installed package list, open the panel, and compare what each
 * button hands to the host or native layer with the game message text. The sound test toggles both
 * switches and checks that nothing is recorded as played while muted. It then reloads the save and
 * restarts without clearing it to see that the settings are kept.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The share menu and the sound settings.</summary>
public class ShareSoundTests : SceneTest
{
    const string SNS = "Panel Title Portrait/PanelGroup/Panel SNS/";
    const string Sound = "Panel Title Portrait/PanelGroup/Panel Sound/";

    /// <summary>
    /// Texts come from the UI's message table, so expected strings follow the current language.
    /// </summary>
    string Msg(Message.Game_msg id) { return Scene.UI.GetGameMessage(id); }

    [Fact]
    public void TheShareMenuShowsThePlayerAndPostsTheCommonText()
    {
        Start();
        SaveData.SystemSaveData.UserName = "abc";
        CustomSaveData.save_field.myCharacterID = 3;
        CustomSaveData.save_field.totalDistance = 1234;
        // Only this package is marked installed, so Button Line shows and Button WhatsApp stays
        // hidden until com.whatsapp is added and the menu is opened again.
        Native.InstalledPackages.Add("jp.naver.line.android");
        Click("Panel Title Portrait/PanelGroup/Panel Main/Button SNS");
        Host.Frames(1);
        Assert.Equal(("abc", "1234m"), (Text(SNS + "Label Name"), Text(SNS + "Label Distance")));
        var sprite = Find(SNS + "Sprite Character");
        Assert.Equal(("character_03", new Vector3(104, 120, 1)), (sprite.GetComponent<UISprite>().spriteName, sprite.transform.localScale));
        Assert.Equal((true, false), (Find(SNS + "Grid/Button Line").activeSelf, Find(SNS + "Grid/Button WhatsApp").activeSelf));
        Assert.Equal(600, Find(SNS + "Grid/Button GooglePlus").transform.localPosition.x);

        string text = Msg(Message.Game_msg.COMMON_SNS_MSG);
        Click(SNS + "Grid/Button Twitter");
        Assert.Equal("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text), Host.OpenedUrls.Last());
        Click(SNS + "Grid/Button Line");
        Assert.Equal("line://msg/text/" + Uri.EscapeDataString(text), Native.Opened.Last());
        Click(SNS + "Grid/Button Facebook");
        Assert.Equal(("facebook", text, Msg(Message.Game_msg.ANDROID_URL), Msg(Message.Game_msg.GAME_TITLE), "https://store.example/icon.png"), Native.Posts.Last());
        Assert.Equal(new[] { "/twitter", "/line", "/facebook" }, Native.SnsTrackedPages);
        // Posting stores a non-empty post date under a key prefixed with the save version.
        Assert.NotEqual("", PlayerPrefs.GetString(Property.SaveVersion() + "SNS_POST_DATE"));
        Native.InstalledPackages.Add("com.whatsapp");
        Scene.UI.SNSMenu.Open();
        Click(SNS + "Grid/Button WhatsApp");
        Assert.Equal(text, Native.WhatsAppOpened.Single());

        // Button GooglePlus first only asks for sign-in and posts nothing. The sign-in success
        // message opens Panel GooglePlus, and its Share button then posts the common text.
        Click(SNS + "Grid/Button GooglePlus");
        Assert.Equal(1, Native.SignInRequested);
        Assert.DoesNotContain(Native.Posts, p => p.Service == "googleplus");
        Find(SNS.TrimEnd('/')).SendMessage("OnSuccessSigninGooglePlus");
        Assert.True(Find("Panel GooglePlus").activeSelf);
        Click("Panel GooglePlus/Button Share");
        Assert.Equal(text, Native.Posts.Last().Message);
        NoErrors();
    }

    [Fact]
    public void InResultModeTheTextTellsTheRunsDistance()
    {
        Start();
        CustomSaveData.save_field.HasFinishedTutorial = true;
        App.State.Change(ApplicationManager.STATE.GAME);
        Host.Frames(3);
        Scene.Game.CurrentCharacter.transform.position = new Vector3(321, 0, 0);
        Native.GooglePlusConnected = true;
        // In result mode, with the runner at x 321 and the account already connected, the text is
        // RESULT_SNS_00_MSG filled with 321. The Google Plus button then posts at once without
        // opening its panel.
        Scene.UI.CreateResult("321", "1");
        Click("Panel ResultClear(Clone)/Panel Background/Button SNS");
        Click("Panel SNS/Grid/Button Twitter");
        string text = string.Format(Msg(Message.Game_msg.RESULT_SNS_00_MSG), 321);
        Assert.Equal("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(text), Host.OpenedUrls.Last());
        Click("Panel SNS/Grid/Button GooglePlus");
        Assert.Equal(("googleplus", text), (Native.Posts.Last().Service, Native.Posts.Last().Message));
        Assert.False(Find("Panel GooglePlus").activeSelf);
    }

    /// <summary>
    /// Waits 0.25 seconds for the knobs to move, then checks their x positions, 90 for on and -90
    /// for off. It also checks one sprite per switch: when on, Sprite On is white and Sprite Off is
    /// clear.
    /// </summary>
    void Knobs(float bgm, float se)
    {
        Host.Seconds(0.25f);
        Assert.Equal((bgm, se), (Find(Sound + "Switch BGM").transform.localPosition.x, Find(Sound + "Switch SE").transform.localPosition.x));
        Assert.Equal(bgm > 0 ? Color.white : Color.clear, Find(Sound + "Switch BGM/Sprite On").GetComponent<UISprite>().color);
        Assert.Equal(se > 0 ? Color.clear : Color.white, Find(Sound + "Switch SE/Sprite Off").GetComponent<UISprite>().color);
    }

    [Fact]
    public void TheSwitchesTurnMusicAndEffectsOffAndOnAndAreSaved()
    {
        Start();
        Knobs(90, 90);
        Click(Sound + "Button BGM");
        // Turning music off leaves no AudioSource on the sound manager playing.
        Assert.DoesNotContain(Singleton<SoundManager>.I.GetComponents<AudioSource>(), s => s.isPlaying);
        Knobs(-90, 90);
        Click(Sound + "Button SE");
        Knobs(-90, -90);
        // With both switches off, PlaySE and PlayBGM add nothing to Host.Played.
        int played = Host.Played.Count;
        App.Sound.PlaySE("COIN5");
        App.Sound.PlayBGM("BGM_MENU", 1, SoundManager.SOUND_KIND.BGM_00);
        Assert.Equal(played, Host.Played.Count);
        // Setting both flags true in memory and then loading shows that the saved values are
        // false.
        SaveData.SystemSaveData.BGEnabled = SaveData.SystemSaveData.SEEnabled = true;
        SaveData.Load();
        Assert.False(SaveData.SystemSaveData.BGEnabled || SaveData.SystemSaveData.SEEnabled);
        // Turning music back on plays the menu tune immediately.
        Click(Sound + "Button BGM");
        Assert.Equal("sound:BGM_MENU", Host.Played.Last());
        Knobs(90, -90);

        // Restarting without clearing the save keeps music on and effects off.
        Start(clearSave: false);
        Knobs(90, -90);
    }

    [Fact]
    public void JapaneseKeepsTheSoundEffectsTitle()
    {
        Start(language: SystemLanguage.Japanese);
        // English shows SFX here, so this checks that Japanese has its own label text.
        Assert.Equal("Sound effects", Text(Sound + "Label SE"));
    }
}
