/*
 * Result screen shown after a stage ends, caching its labels and panels in Awake and wiring each
 * child button to a handler by name. A caller then picks one of two layouts through
 * SetScoreAndRank: the integer overload shows the star panel, and the string overload shows the
 * rank panel with its text. When a user name is saved, either overload asks the game controller to
 * build ranking data and submits it unless the ranking point is the error score. Navigation
 * handlers mostly defer to UIRetryMenuBase, and Close destroys the object, so each instance serves
 * one result only.
 */
using UnityEngine;

public class UIResultClear : UIRetryMenuBase
{
    private const int MAX_STAR_NUM = 3;

    private UILabel m_ScoreLabel;

    private GameObject m_PanelStar;
    private GameObject m_PanelRank;
    private UILabel m_RankLabel;
    private UILabel m_ScoreCaptionLabel;
    [SerializeField] private UISprite m_HighScoreSprite;

    private UISprite[] m_BlankStarSprite = new UISprite[MAX_STAR_NUM];
    private UISprite[] m_StarSprite = new UISprite[MAX_STAR_NUM];

    /// <summary>
    /// Pairs each child path with the handler name that AttachEventToButtonMessage writes into its
    /// UIButtonMessage; Retry is wired from both panels, so it works in either layout.
    /// </summary>
    private ButtonCallbackInfo[] m_ButtonInfo ={  new ButtonCallbackInfo("Panel Background/Button SNS", "OnPushSNS"),
                                                  new ButtonCallbackInfo("Panel Star/Button StageSelect Icon", "OnPushStageSelect"),
                                                  new ButtonCallbackInfo("Panel Star/Button Retry Icon", "OnPushRetry"),
                                                  new ButtonCallbackInfo("Panel Star/Button Next Icon", "OnPushNext"),
                                                  new ButtonCallbackInfo("Panel Rank/Button Title", "OnPushReturnTitle"),
                                                  new ButtonCallbackInfo("Panel Rank/Button Retry", "OnPushRetry"),};

    void Awake()
    {
        Transform trans = transform;

        for (int i = 0 ; i < m_ButtonInfo.GetLength(0) ; i++)
        {
            AttachEventToButtonMessage(ref m_ButtonInfo[i]);
        }

        // Each child lookup is guarded, so a prefab lacking a panel or label leaves that field
        // null instead of throwing here; SetScoreAndRank still dereferences the score and rank
        // labels without checks.
        if (this.transform.FindChild("Panel Rank") != null)
        {
            m_PanelRank = this.transform.FindChild("Panel Rank").gameObject.gameObject;
            if (m_PanelRank != null)
            {
                if (m_PanelRank.transform.FindChild("Label Rank") != null)
                    m_RankLabel = m_PanelRank.transform.FindChild("Label Rank").gameObject.GetComponent<UILabel>();
            }
        }
        
		
        if (this.transform.FindChild("Panel Middle/Label Score") != null)
        {
            m_ScoreLabel = this.transform.FindChild("Panel Middle/Label Score").gameObject.GetComponent<UILabel>();
            
        }
        if (this.transform.FindChild("Panel Middle/Label StageClear") != null)
        {
            m_ScoreCaptionLabel = this.transform.FindChild("Panel Middle/Label StageClear").gameObject.GetComponent<UILabel>();
            // The caption comes from the shared common messages, game over or stage clear,
            // depending on GameController.IsGameOver at the moment Awake runs.
            if (GameController.IsGameOver)
            {
                m_ScoreCaptionLabel.text = App.UI.GetCommonMessage(Message.Common_msg.GAMEOVER);
            }
            else
            {
                m_ScoreCaptionLabel.text = App.UI.GetCommonMessage(Message.Common_msg.STAGECLEAR);
            }
        }
        
        // Returns null rather than throwing when either the parent or the named child is missing,
        // so absent star sprites simply stay null.
        System.Func<Transform, string, UISprite> sprite_func = (parent, obj_name) =>
        {
            if (parent == null)
            {
                return null;
            }

            Transform trans1 = parent.FindChild(obj_name);
            if (trans1 == null)
            {
                return null;
            }

            return trans1.gameObject.GetComponent<UISprite>();
        };

        if (this.transform.FindChild("Panel Star") != null)
        {
            m_PanelStar = this.transform.FindChild("Panel Star").gameObject;

            m_BlankStarSprite[0] = sprite_func(this.transform.FindChild("Panel Star"), "Left Sprite (icon_nostar)");
            m_BlankStarSprite[1] = sprite_func(this.transform.FindChild("Panel Star"), "Center Sprite (icon_nostar)");
            m_BlankStarSprite[2] = sprite_func(this.transform.FindChild("Panel Star"), "Right Sprite (icon_nostar)");
        }

        //LINE CHECK
        Transform button_line = this.transform.FindChild("Panel Rank/Button Line");
        // The LINE share button stays visible only when the LINE app package is reported installed
        // on the device.
        if (button_line != null)
        {
            bool installed = Native.checkInstallPackage("jp.naver.line.android");
            NGUITools.SetActive(button_line.gameObject, installed);
        }
    }

    /// <summary>
    /// SNSMenu.ResultMode is set before Open so the share menu requests the result-specific
    /// messages instead of the general ones.
    /// </summary>
    private void OnPushSNS()
    {
        App.UI.SNSMenu.ResultMode = true;
        App.UI.SNSMenu.Open();
    }

    /// <summary>
    /// Sequence: request event, one-second fade out, fade-out-complete event, then a one-second
    /// fade in whose end fires the fade-in-complete event; ButtonLock is cleared right after the
    /// fade in starts, not when it ends.
    /// </summary>
    private void OnPushNext()
    {
        this.OnButtonPush(() =>
        {
            App.GameControl.SendMessage("OnRequestNextStageFadeStart");

            App.UI.FadeOut(() =>
            {
                App.GameControl.SendMessage("OnCompleteNextStageFadeOut");

                App.UI.FadeIn(() => {
                    App.GameControl.SendMessage("OnCompleteNextStageFadeIn");
                }, 1.0f);

                ButtonLock = false;
            }, 1.0f);
        });
    }

    /// <summary>
    /// Destroying after base.Close means the screen is not reusable, and a later result needs a
    /// fresh instance.
    /// </summary>
    public override void Close()
    {
        base.Close();
 
        Destroy(gameObject);
    }

    /// <summary>
    /// Star layout: hides the rank panel and shows the star panel. Ranking data is built only for a
    /// player with a saved user name, and the ranking API call is skipped when CurrentRankingPoint
    /// equals RankingController.ERROR_SCORE.
    /// </summary>
    public void SetScoreAndRank(string score, int rank, bool isHighScore = false)
    {
        NGUITools.SetActive(m_PanelRank, false);
        NGUITools.SetActive(m_PanelStar, true);
        m_ScoreLabel.text = score;
        if (!string.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            App.GameControl.SendMessage("OnRequestCreateRankingData");
            if (SaveData.SystemSaveData.CurrentRankingPoint != RankingController.ERROR_SCORE)
            {
                App.Ranking.sendData();   // Rnaking APIの方でも登録する場合
            }

        }
        // The high-score sprite is optional; when assigned, it is shown or hidden to match
        // isHighScore.
        if (m_HighScoreSprite != null) NGUITools.SetActive(m_HighScoreSprite.gameObject, isHighScore);
    }

    /// <summary>
    /// Rank layout: the reverse of the integer overload, also writing the rank text, so m_RankLabel
    /// must have been found in Awake. It asks the controller for OnRequestCreateRankingSendData
    /// rather than OnRequestCreateRankingData.
    /// </summary>
    public void SetScoreAndRank(string score, string rank, bool isHighScore = false)
    {
        NGUITools.SetActive(m_PanelRank, true);
        NGUITools.SetActive(m_PanelStar, false);
        m_ScoreLabel.text = score;
        m_RankLabel.text = rank;
        if (!string.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            App.GameControl.SendMessage("OnRequestCreateRankingSendData");
            if (SaveData.SystemSaveData.CurrentRankingPoint != RankingController.ERROR_SCORE)
            {
                App.Ranking.sendData();   // Rnaking APIの方でも登録する場合
            }
        }
        if (m_HighScoreSprite != null) NGUITools.SetActive(m_HighScoreSprite.gameObject, isHighScore);
    }

    protected override void OnPushReturnTitle()
    {
        base.OnPushReturnTitle();

}

    protected override void OnPushStageSelect()
    {
        base.OnPushStageSelect();
    }

    /// <summary>
    /// base.OnPushRetry ends in Close, which here calls Destroy; Unity defers object destruction to
    /// the end of the frame, so the state change to GAME still runs.
    /// </summary>
    protected override void OnPushRetry()
    {
       base.OnPushRetry();

        App.State.Change(ApplicationManager.STATE.GAME);
    }

    /// <summary>
    /// ユーザー名登録に成功したときのコールバック関数
    /// </summary>
    /// <param name="func_name">コールバック先の名前</param>
    /// <param name="action">コールバック関数</param>
    private void OnPushRegisterUserNameOK(string func_name, System.Action action)
    {
        // Same ranking submission as SetScoreAndRank, followed by running action, which must not
        // be null.
        App.GameControl.SendMessage("OnRequestCreateRankingSendData");
        if (SaveData.SystemSaveData.CurrentRankingPoint != RankingController.ERROR_SCORE)
        {
            App.Ranking.sendData();   // Rnaking APIの方でも登録する場合
        }
        action();
    }

    /// <summary>
    ///  リザルト画面中に、ランキング登録画面を表示すべきかどうかをチェックする関数。
    ///  ランキング登録画面を表示すべきならボタンのロックを解除する。
    /// </summary>
    /// <returns> ランキング登録画面を表示すならtrue、しないならfalse</returns>
    private bool ShouldOpenRegisterRanking()
    {
        // RegisterFlag is set on the first call whatever the outcome, so this returns true at most
        // once per save data. Example: flag false and no user name gives true and unlocks the
        // buttons; any later call returns false at the first check.
        if (SaveData.SystemSaveData.RegisterFlag == true)
        {
            return false;
        }
        SaveData.SystemSaveData.RegisterFlag = true;
        if (!string.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            return false;
        }
        ButtonLock = false;
        return true;
    }
}
