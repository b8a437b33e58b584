/*
 * Ranking screen showing the player's rank, name, score and character above a scrollable list of
 * up to 100 entries. Start marks the rank as out of rank and, if no user name is saved, adds a
 * registration panel and hides the list. Once a name exists, Open (the first time) or
 * OnFinishRegister builds the rows and calls App.Ranking.getData(). UpdateRanking then sets the
 * rank text and fills the rows from the top-100 list. Update polls save data every frame to keep
 * the character sprite, name and score labels current.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class UIRanking : UIController
{
    /// <summary>
    /// The row count is fixed. Building, filling and freezing the rows always run over all 100
    /// slots, whatever the list length.
    /// </summary>
    private const int LIST_MAX_NUM = 100;

    //サーバに登録されている自分のランキング情報
    private RankingData m_MyRankingData;

    // ランキングを表示するためのパネル
    [System.Serializable]
    class ShowPanel
    {
        public GameObject RankingObject;
        public UIRankingPanel UIRankingPanel;
        public UIGrid UIGrid;
        public UIDraggablePanel DraggablePanel;
        public UIRankingPanel[] RankingPanelList = new UIRankingPanel[LIST_MAX_NUM];
    }
    [SerializeField]
    private ShowPanel m_ShowPanel;

    [System.Serializable]
    class MySatus
    {
        public UISprite Character;
        public UILabel MyName;
        public UILabel MyScore;
        public UILabel MyRank; 
    }

    [SerializeField]
    private MySatus m_MyStatus;
    [SerializeField]
    private CharacterList m_CharacterList;

    [SerializeField]
    private GameObject m_MoonBackground;                    //月背景
    [SerializeField]
    private GameObject m_Ranking;                           //ランキング全体
    [SerializeField]
    private UIRegisterRanking m_RegisterPanel_Prefab;       //名前登録用パネル
    private UIRegisterRanking m_RegisterPanel;              //名前登録用パネル

    /// <summary>
    /// Cleared after the first fetch in Open, so reopening the screen doesn't fetch again until the
    /// IsNecessaryFetchScore setter sets it back to true.
    /// </summary>
    private bool m_IsNecessaryFetchScore = true;            //サーバーからスコア取得が必要かどうか

    /// <summary>
    /// -1 differs from every valid character index, so the first Update always loads the player's
    /// character sprite.
    /// </summary>
    private int myCharacterID = -1;

    //--------------------------------------------
    //  数値字の色、文字字の色、背景色
    //--------------------------------------------
    [SerializeField]
    Color m_MyScoreColor = Color.white;

    private void Awake()
    {
        //背景月挿入
        GameObject background = NGUITools.AddChild(gameObject,m_MoonBackground);
        // AddChild places the copy at the parent's origin, so the template's own local position is
        // copied back onto it.
        background.transform.localPosition = m_MoonBackground.transform.localPosition;
    }

    void Start()
    {
        //自己ランキングデータの生成
        string my_color = GetColorTag();
        // The color tag "[RRGGBB]" and the closing "[-]" are NGUI label markup that color only the
        // text between them.
        m_MyStatus.MyRank.text = my_color + App.UI.GetCommonMessage(Message.Common_msg.RANKING_OUT_OF_RANK) + "[-]";

        //名前が登録されていない
        if (String.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            {
                // The registration panel is created under the ranking root in the mode set by
                // SetMode(true). Its OK button calls OnFinishRegister.
                GameObject register_panel = NGUITools.AddChild(m_Ranking, m_RegisterPanel_Prefab.gameObject);
                NGUITools.SetActive(register_panel, true);
                m_RegisterPanel = register_panel.GetComponent<UIRegisterRanking>();
                m_RegisterPanel.SetMode(true);
                m_RegisterPanel.SetActionPushOKButton(OnFinishRegister);

                //ランキングの表示を抑止
                m_ShowPanel.RankingObject.SetActive(false);
            }
        }
    }


    void Update()
    {
        //イベントキャラーが変更された
        if (myCharacterID != CustomSaveData.save_field.myCharacterID)
        {
            myCharacterID = CustomSaveData.save_field.myCharacterID;
            // The sprite's outer rectangle from the atlas becomes the widget scale, so the
            // character is drawn at its atlas pixel size. The saved ID is used directly as an
            // index into m_CharacterList.Param.
            UIAtlas.Sprite sprite = m_MyStatus.Character.atlas.GetSprite(m_CharacterList.Param[myCharacterID].SpriteName);
            m_MyStatus.Character.transform.localScale = new Vector3(sprite.outer.width, sprite.outer.height, 1.0f);
            m_MyStatus.Character.spriteName = m_CharacterList.Param[myCharacterID].SpriteName;
        }

        //名前が更新されたときの処置
        if (String.IsNullOrEmpty(SaveData.SystemSaveData.UserName) == false
            && m_MyStatus.MyName.text != SaveData.SystemSaveData.UserName) 
        {
            m_MyStatus.MyName.text = SaveData.SystemSaveData.UserName;
        }
        //スコアが更新されたときの処置
        string score = CustomSaveData.save_field.highestDistance.ToString() + "m";
        if (m_MyStatus.MyScore.text != score)
        {
            m_MyStatus.MyScore.text = score;
        }
    }

    public override void Open(){

        //オープン処理
        base.Open();

        //プレイヤーネームが入っていないか更新が必要なとき
        if (String.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            return;
        }
        else if (m_IsNecessaryFetchScore)//ランキング取得
        {
            //ランキングの表示を許可
            m_ShowPanel.RankingObject.SetActive(true);

            //ランキング表示リスト生成
            ShowRankingList();

            //スコア取得
            App.Ranking.getData();

            m_IsNecessaryFetchScore = false;
        }
    }

    //--------------------------------------------
    //名前登録完了時の処理
    //--------------------------------------------
    public void OnFinishRegister()
    {
        //オーバーレイを削除
        NGUITools.SetActive(m_RegisterPanel.gameObject, false);

        //名前登録失敗したら
        if (String.IsNullOrEmpty(SaveData.SystemSaveData.UserName))
        {
            return;
        }

        //ランキングの表示を許可
        m_ShowPanel.RankingObject.SetActive(true);
        //ランキング表示リスト生成
        ShowRankingList();
        //スコア取得
        App.Ranking.getData();
    }

    /// <summary>
    /// Rejects an empty name and any name containing a UTF-16 surrogate, then accepts only ASCII
    /// letters and digits. For example, "abc123" passes while "ab_c" and "abc 1" fail.
    /// </summary>
    private bool IsValidName(string name)
    {
        if (name.Length == 0)
        {
            return false;
        }

        //サロゲートペアは弾く。
        for (int i = 0; i < name.Length; i++)
        {
            if (Char.IsSurrogate(name, i))
            {
                return false;
            }
        }
        return Regex.Match(name, @"^[0-9A-Za-z]+$").Success;
    }

    //--------------------------------------------
    //ランキングリスト生成
    //--------------------------------------------
    private void ShowRankingList()
    {
        Transform parent = m_ShowPanel.UIGrid.gameObject.transform;

        // Any rows from an earlier call are destroyed first, so calling this again gives a fresh
        // set of 100 rows instead of a second set.
        for (int index = 0; index < LIST_MAX_NUM; index++)
        {
            //作成していた場合消去
            if (m_ShowPanel.RankingPanelList[index] != null)
            {
                NGUITools.Destroy(m_ShowPanel.RankingPanelList[index].gameObject);
                m_ShowPanel.RankingPanelList[index] = null;
            }

            GameObject tmp = NGUITools.AddChild(m_ShowPanel.UIGrid.gameObject, m_ShowPanel.UIRankingPanel.gameObject);
			if (tmp != null)
			{
                // Zero-padded to two digits: 5 becomes Item_05, so every name from Item_00 to
                // Item_99 has the same length and sorts as text in index order.
                tmp.name = "Item_" + index.ToString("D2");
				UIRankingPanel panel = tmp.GetComponent<UIRankingPanel>();
                m_ShowPanel.RankingPanelList[index] = panel;
			}
        }

        Transform scrollView = m_ShowPanel.DraggablePanel.transform;
        if (scrollView != null)
        {
            // The scroll position is reset to the top only when both scrollbars are assigned.
            if (m_ShowPanel.DraggablePanel.verticalScrollBar != null && m_ShowPanel.DraggablePanel.horizontalScrollBar != null)
            {
                m_ShowPanel.DraggablePanel.UpdateScrollbars(true);
                m_ShowPanel.DraggablePanel.verticalScrollBar.scrollValue = 0f;
            }
        }
        m_ShowPanel.UIGrid.Reposition();

        // All rows start hidden and static until ChangeRankingMode fills them with data.
        foreach (UIRankingPanel panel in m_ShowPanel.RankingPanelList)
        {
            panel.gameObject.isStatic = true;
            NGUITools.SetActive(panel.gameObject, false);
        }
    }


    //--------------------------------------------
    //  ランキングデータ更新
    //--------------------------------------------
    public void UpdateRanking(ref RankingData myRankData, System.Collections.Generic.List<RankingData> weeklyList,
                                    System.Collections.Generic.List<RankingData> top100List, System.Collections.Generic.List<RankingData> myList, int totalCount)
    {
        // Kept so ChangeRankingMode can pick out the player's own row.
        m_MyRankingData = myRankData;

        //設定有り
        {
            //文字を変える色の作成
            string color = GetColorTag();

            //データがあるとき
            if (myRankData.rank > 0 && 1000 > myRankData.rank)
            {
                m_MyStatus.MyRank.text = color + myRankData.rank.ToString() + App.UI.GetCommonMessage(Message.Common_msg.RANKING_RANK) + "[-]";
            }
            else
            {
                m_MyStatus.MyRank.text = color + App.UI.GetCommonMessage(Message.Common_msg.RANKING_OUT_OF_RANK) + "[-]";
            }
        }

        // Only the top-100 list is put into the rows here.
        ChangeRankingMode(top100List);
    }

    //--------------------------------------------
    //  色タグの取得
    //--------------------------------------------
    private string GetColorTag()
    {
        // Each channel from 0 to 1 is scaled by 255, truncated, and written as two hex digits.
        // White gives "[FFFFFF]", and a channel of 0.5 gives 127, written "7F".
        string roundBColor = ((int)(m_MyScoreColor.r * 255)).ToString("X2");
        string gRoundColor = ((int)(m_MyScoreColor.g * 255)).ToString("X2");
        string bRoundColor = ((int)(m_MyScoreColor.b * 255)).ToString("X2");

        return "[" + roundBColor + gRoundColor + bRoundColor + "]";
    }

    //--------------------------------------------
    //  ランキングデータの表示切り替え
    //--------------------------------------------
    private void ChangeRankingMode(System.Collections.Generic.List<RankingData> rankingList)
    {
        // A null list leaves the rows exactly as they were.
        if (rankingList == null)
        {
            return;
        }

        for (int i = 0; i < LIST_MAX_NUM; i++)
        {
            // The static flag is cleared while rows are changed and repositioned, then set again
            // on every row once the grid is laid out.
            m_ShowPanel.RankingPanelList[i].gameObject.isStatic = false;

            // Rows at or past the list length are hidden. A list of 37 entries shows rows 0 to 36
            // and hides rows 37 to 99.
            if (rankingList.Count <= i)
            {
                NGUITools.SetActive(m_ShowPanel.RankingPanelList[i].gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_ShowPanel.RankingPanelList[i].gameObject, true);
                SaveData.TRACK_RECORD trackRecord = SaveData.TRACK_RECORD.NONE;
                int record = 0;
                // track_record arrives as text. A value that isn't an integer leaves the row at
                // TRACK_RECORD.NONE, and an integer is cast to the enum unchecked.
                if (int.TryParse(rankingList[i].track_record, out record))
                {
                    trackRecord = (SaveData.TRACK_RECORD)record;
                }

                // A row counts as the player's own only when both name and score match the stored
                // data. Two rows with the same name and score would both be marked.
                bool is_my_name = (rankingList[i].name == m_MyRankingData.name &&
                                    rankingList[i].score == m_MyRankingData.score);
                m_ShowPanel.RankingPanelList[i].SetRankScore(rankingList[i].rank, rankingList[i].name, rankingList[i].score, trackRecord, is_my_name);
            }
        }
        m_ShowPanel.UIGrid.Reposition();

        for (int i = 0; i < LIST_MAX_NUM; i++)
        {
            m_ShowPanel.RankingPanelList[i].gameObject.isStatic = true;
        }
    }


    //
    // Get, Set
    //
    public bool IsNecessaryFetchScore { set { m_IsNecessaryFetchScore = value; } }

}
