/*
 * Share menu that posts to Facebook, Twitter, LINE, WhatsApp or Google+, and shows the player's
 * name, character and total distance. ResultMode, set by the caller before Open, decides whether
 * each handler asks the game controller for result messages or general ones; the handler then
 * reads the text the controller prepared. Open hides buttons for apps that are not installed and
 * repositions the grid, and Update keeps the status panel in step with saved data.
 */
using System;
using UnityEngine;

public class UISNS : UIController
{
    [System.Serializable]
    private class _MyStatus
    {
        public UISprite characterSprite;
        public UILabel nameLabe;
        public UILabel totalDistanceLabel;
    }

    private bool m_ResultMode = false;

    [SerializeField]
    private GameObject
        m_WhatsAppButton,
        m_LineButton,
        m_FacebookButton;

    [SerializeField]
    private UIGrid m_UIGrid;

    [SerializeField] private _MyStatus m_MyStatus;

    void Start()
    {
        // Fills the Facebook link name and URL from game messages once at Start, before any post
        // reads them.
        GameControllerBase.FacebookInfo fb_info = App.GameControl.Facebook;
        fb_info.LinkName = App.UI.GetGameMessage(Message.Game_msg.GAME_TITLE);
        fb_info.LinkURL = App.UI.GetGameMessage(Message.Game_msg.ANDROID_URL);
    }

    void Update()
    {
        //  名前の更新
        if (!string.IsNullOrEmpty(SaveData.SystemSaveData.UserName) && m_MyStatus.nameLabe.text != SaveData.SystemSaveData.UserName)
        {
            m_MyStatus.nameLabe.text = SaveData.SystemSaveData.UserName;
        }
        //  キャラの更新
        string spriteName = App.GameControl.CharacterModels[CustomSaveData.save_field.myCharacterID].SpriteName;
        // The sprite is rescaled only when its name changes, to 0.8 of the atlas entry's outer
        // size, e.g. 100 by 80 gives (80, 64, 1).
        if (m_MyStatus.characterSprite.spriteName != spriteName)
        {
            UIAtlas.Sprite characterSprite = m_MyStatus.characterSprite.atlas.GetSprite(spriteName);
            m_MyStatus.characterSprite.transform.localScale = new Vector3(characterSprite.outer.width * 0.8f, characterSprite.outer.height * 0.8f, 1.0f);
            m_MyStatus.characterSprite.spriteName = spriteName;
        }
        //  移動距離の更新
        string totalDistance = CustomSaveData.save_field.totalDistance.ToString() + "m";
        if (m_MyStatus.totalDistanceLabel.text != totalDistance)
        {
            m_MyStatus.totalDistanceLabel.text = totalDistance;
        }
    }

    public override void Open()
    {
        base.Open();
        CheckSNSButton();
        // Repositioning after the visibility change lays the remaining buttons out again.
        m_UIGrid.Reposition();
    }

    public override void Close()
    {
        ButtonLock = false;
        base.Close();
    }
    /// <summary>
    /// スマートフォンにインストールされているパッケージ名をチェックして
    /// 必要のないSNSボタンを非アクティブ化する
    /// </summary>
    void CheckSNSButton()
    {
        NGUITools.SetActive(m_LineButton, Native.checkInstallPackage("jp.naver.line.android"));
        NGUITools.SetActive(m_WhatsAppButton, Native.checkInstallPackage("com.whatsapp"));
    }

    private void OnPushFacebook()
    {
        Native.SNSTrackPageView("/facebook");
        // Unity's SendMessage calls the receiver synchronously, so the Facebook info read below is
        // already built for the chosen mode.
        if (this.m_ResultMode == true)
        {
            App.GameControl.SendMessage("OnRequestCreateResultFacebookInfo");
        }
        else
        {
            App.GameControl.SendMessage("OnRequestCreateFacebookInfo");
        }

        Singleton<RewardManager>.I.UpdateSNSPostDate();

        GameControllerBase.FacebookInfo fb_info = App.GameControl.Facebook;

        Native.postFacebook(fb_info.LinkURL, fb_info.LinkName, fb_info.Description, fb_info.PictureURL);
    }

    private void OnPushTwitter()
    {
        Native.SNSTrackPageView("/twitter");
        if (this.m_ResultMode == true)
        {
            App.GameControl.SendMessage("OnRequestCreateResultTwitterMessage");
        }
        else
        {
            App.GameControl.SendMessage("OnRequestCreateTwitterMessage");
        }

        // The post runs through OnButtonPush, and ButtonLock is cleared right after that call
        // returns.
        this.OnButtonPush(() =>
        {
            Singleton<RewardManager>.I.UpdateSNSPostDate();
            App.UI.PostTwitter(App.GameControl.TwitterMessage, null);
        });
        ButtonLock = false;
    }

    /// <summary>
    /// Follows the Twitter pattern: track, request the message for the current mode, post through
    /// OnButtonPush, then unlock.
    /// </summary>
    private void OnPushLine()
    {
        Native.SNSTrackPageView("/line");
        if (this.m_ResultMode == true)
        {
            App.GameControl.SendMessage("OnRequestCreateResultLineMessage");
        }
        else
        {
            App.GameControl.SendMessage("OnRequestCreateLineMessage");
        }
        this.OnButtonPush(() =>
        {
            Singleton<RewardManager>.I.UpdateSNSPostDate();
            App.UI.PostLine(App.GameControl.LineMessage, null);
        });

        ButtonLock = false;
    }

    private void OnPushWhatsApp()
    {
        Native.SNSTrackPageView("/whatsapp");
        if (this.m_ResultMode == true)
        {
            App.GameControl.SendMessage("OnRequestCreateResultWhatsAppMessage");
        }
        else
        {
            App.GameControl.SendMessage("OnRequestCreateWhatsAppMessage");
        }
        this.OnButtonPush(() =>
        {
            Singleton<RewardManager>.I.UpdateSNSPostDate();
            App.UI.PostWhatsApp(App.GameControl.WhatsAppMessage, null);
        });

        ButtonLock = false;
    }

    /// <summary>
    /// When not connected, sign-in is started and the open or share step waits for the sign-in
    /// handlers below; otherwise the menu opens in normal mode or shares directly in result mode.
    /// </summary>
    private void OnPushGooglePlus()
    {
        App.UI.GooglePlus.ResultMode = this.m_ResultMode;

        if (!Native.isConnectedGooglePlus())
        {
            Native.signInGooglePlus();
        }
        else
        {
            if (!m_ResultMode)
            {
                App.UI.GooglePlus.Open();
            }
            else
            {
                App.UI.GooglePlus.OnPushShare();
            }
        }
    }

    private void OnFailedSigninGooglePlus()
    {
        // A failed sign-in only unlocks the buttons.
        ButtonLock = false;
    }

    /// <summary>
    /// Mirrors the connected branch of OnPushGooglePlus once sign-in succeeds.
    /// </summary>
    private void OnSuccessSigninGooglePlus()
    {
        ButtonLock = false;
        if (!m_ResultMode)
        {
            App.UI.GooglePlus.Open();
        }
        else
        {
            App.UI.GooglePlus.OnPushShare();
        }
    }

    public bool ResultMode
    {
        get
        {
            return m_ResultMode;
        }

        set
        {
            m_ResultMode = value;
        }
    }

}
