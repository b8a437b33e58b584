/*
 * Pause menu built on UIRetryMenuBase. It binds child buttons to handler methods by path and keeps
 * one of two button panels, depending on whether stage select is in use. Awake binds every entry
 * of m_ButtonInfo and looks up both panels, and Open hides the panel that doesn't match the
 * current mode. The recommendation, privacy policy and how-to handlers open sub-screens inside
 * OnButtonPush and point those screens' close buttons back at this object. The matching close
 * handlers clear ButtonLock so the menu responds again. Closing the pause menu itself sends
 * OnRequestClosePauseMenu to the game controller.
 */
using UnityEngine;

public class UIPauseMenu : UIRetryMenuBase {

    [SerializeField]
    private GameObject m_PanelButton;           //ボタンパネル
    [SerializeField]
    private GameObject m_PanelButtonStageSelect;        // ステージセレクトが有効になっている場合

    //--------------------------------------------
    //  ボタン情報
    //--------------------------------------------
    ButtonCallbackInfo[] m_ButtonInfo =
    {
        new ButtonCallbackInfo("Panel Button/Button Robby", "OnPushReturnRobby"),
        new ButtonCallbackInfo("Panel Button/Button Retry", "OnPushRetry"),
        new ButtonCallbackInfo("Panel Button/HowTo", "OnPushHowTo"),
        new ButtonCallbackInfo("Panel Button/RecommendApplication", "OnPushRecommendApplication"),
        new ButtonCallbackInfo("Panel Button/Pricy", "OnPushPrivacyPlicy"),
        new ButtonCallbackInfo("Panel Button StageSelect/Button Title", "OnPushReturnTitle"),		//ステセレありでタイトルに戻る
        new ButtonCallbackInfo("Panel Button StageSelect/Button Retry", "OnPushRetry"),
        new ButtonCallbackInfo("Panel Button StageSelect/Button StageSelect", "OnPushStageSelect"),
        new ButtonCallbackInfo("Panel Button StageSelect/HowTo", "OnPushHowTo"),
        new ButtonCallbackInfo("Panel Button StageSelect/RecommendApplication", "OnPushRecommendApplication"),
        new ButtonCallbackInfo("Panel Front/Button Close", "OnPushClose"),
    };

    void Awake()
    {
        for (int i = 0; i < m_ButtonInfo.GetLength(0); i++)
        {
            // Passed by ref so any change the call makes lands in the array element itself.
            AttachEventToButtonMessage(ref m_ButtonInfo[i]);
        }

        // These lookups replace whatever was assigned to the serialized fields, so the child names
        // must stay "Panel Button" and "Panel Button StageSelect".
        m_PanelButton = transform.FindChild("Panel Button").gameObject;
        m_PanelButtonStageSelect =  transform.FindChild("Panel Button StageSelect").gameObject;
    }


    public override void Open()
    {
        // Only the panel that doesn't fit the mode is hidden. The other one is left in whatever
        // state it already has.
        base.Open();

        //ステージセレクト有効のときはパネル
        if (App.GameControl.UseStageSelect == true)
        {
            NGUITools.SetActive(m_PanelButton, false);
        }
        else
        {
            NGUITools.SetActive(m_PanelButtonStageSelect, false);
        }
    }

    //押した時の処理
    void OnPushRecommendApplication()
    {
        // Screens that need the network check connectivity first. When offline, they show the
        // ranking error texts instead.
        if (!Native.IsConnectedNetwork())
        {
            Native.ShowMessage(
                App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),
                App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),
                App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION));
        }
        else
        {
            // Two markets open an external page directly, and every other market opens the in-app
            // recommendation screen.
            if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.AU_ONE)
            {
                //ポンタポイントへのリンク(合成の正式確定がどれくらいかかるかわからないので、直リンク)
                Application.OpenURL("http://ac.ebis.ne.jp/tr_set.php?argument=YOUR_EBIS_ARGUMENT&ai=YOUR_EBIS_AI");
            }
            else if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.T_STORE)
            {
                Application.OpenURL("http://m.storepartner.example/");
            }
            else
            {
                OnButtonPush(delegate()
                {
                    App.UI.RecommendApp.Open();
                    // The close button of the recommendation screen calls OnCloseWevbiew on this
                    // object, which closes it and releases ButtonLock.
                    App.UI.RecommendApp.SetCloseButtonEvent(gameObject, "OnCloseWevbiew");

                });
            }
        }

    }

	private void OnEvent(string message)
	{
		var url = message;
		// Any message containing "http" is handed to the system browser, and other messages are
		// ignored.
		if (url.Contains("http"))
		{
			Application.OpenURL(url);
		}
	}


    //
    // webviewクローズ処理
    //
    void OnCloseWevbiew()
    {
        App.UI.RecommendApp.Close();
        ButtonLock = false;
    }



	    //押した時の処理
    void OnPushPrivacyPlicy()
    {
        if (!Native.IsConnectedNetwork())
        {
            Native.ShowMessage(
                App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),
                App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),
                App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION));
        }
        else
        {
            OnButtonPush(delegate() {
                App.UI.PrivacyPolicy.Open();
                // The close button calls OnCloseWevbiewPrivacyPlicy, which closes the policy
                // screen and releases ButtonLock.
                App.UI.PrivacyPolicy.SetCloseButtonEvent(gameObject, "OnCloseWevbiewPrivacyPlicy");

            });
        }

    }

    //
    // webviewクローズ処理
    //
    void OnCloseWevbiewPrivacyPlicy()
    {
        App.UI.PrivacyPolicy.Close();
        ButtonLock = false;
    }
		

    //--------------------------------------------
    //  遊び方を開く処理
    //--------------------------------------------
    void OnPushHowTo()
    {
		OnButtonPush(delegate()
        {
            // The background is dimmed to 0.7 before the how-to screen opens. OnPushCloseHowTo
            // resets the fade to 0.0 and releases ButtonLock.
            App.UI.DispFade(0.7f);
            App.UI.HowTo.Open();
            App.UI.HowTo.SetCloseButtonCallbackTarget(gameObject);
		});
	}

    void OnPushCloseHowTo() {
        App.UI.DispFade(0.0f);
        App.UI.HowTo.Close();
        ButtonLock = false;
    }

    void OnPushClose()
    {
        OnButtonPush(delegate()
        {
            // The menu closes first, then the game controller is told by message that the pause
            // menu is closing. ButtonLock is cleared last.
            Close();
            App.GameControl.SendMessage("OnRequestClosePauseMenu");
            ButtonLock = false;
        });
    }
}
