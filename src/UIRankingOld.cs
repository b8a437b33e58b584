/*
 * Three-tab ranking screen: weekly, top 100, and the player's own list. Start builds 100 list
 * rows, saves the scroll panel's starting offset, and caches and hides 11 track-record icons.
 * OnEnter selects the weekly tab and requests data once the fade-in ends. UpdateRanking stores all
 * three lists, fills the player's name, rank and best-score labels, shows the player's
 * track-record icon and displays the weekly list. Each tab button resets the scroll offset and
 * switches which stored list is displayed, without asking the server again.
 */
using UnityEngine;
using System;

public class UIRankingOld : UIController
{
    private const int RANKING_LIST_NUM = 100;
    /// <summary>
    /// Both values are saved in Start before any dragging. ResetRankingDisp puts them back so a
    /// newly selected tab starts at the top.
    /// </summary>
    float m_OriginalClippingCenter_y;
    float m_OriginalLocalPosition_y;
    UIDraggablePanel m_DraggablePanel;

    private RankingData m_MyRankingData;                                    //サーバに登録されている自分のランキング情報
    private System.Collections.Generic.List<RankingData> m_WeeklyRankingList;
    private System.Collections.Generic.List<RankingData> m_Top100RankingList;
    private System.Collections.Generic.List<RankingData> m_MyRankingList;

    [SerializeField]
    private GameObject m_RankingPanel_Prefab;

    [SerializeField]
    private UILabel m_MyNameLabel;
    [SerializeField]
    private UILabel m_MyRankLabel;
    [SerializeField]
    private UILabel m_MyHighScoreLabel;
    private UIGrid m_UIGrid;
    private UIRankingPanel[] m_RankingPanelList = new UIRankingPanel[RANKING_LIST_NUM];

    [SerializeField]
    private UIRankingTabButton m_TopLankerButton;
    [SerializeField]
    private UIRankingTabButton m_WeeklyButton;
    [SerializeField]
    private UIRankingTabButton m_MyRankingButton;

    //--------------------------------------------
    //  数値字の色、文字字の色、背景色
    //--------------------------------------------
    [SerializeField]
    Color m_MyScoreColor = Color.white;

    //my track record
    GameObject[] m_MyTrackRecords = new GameObject[11];

    protected override void OnEnter()
    {
        m_WeeklyButton.SetActiveButton(true);
        m_MyRankingButton.SetActiveButton(false);
        m_TopLankerButton.SetActiveButton(false);
        // The data request waits until the fade-in has finished, through OnCompleteFade.
        App.UI.FadeIn(OnCompleteFade);
    }

    private void OnCompleteFade()
    {
        App.Ranking.getData();
    }

    void Start()
    {
        //ランキングリストの生成
        {
            // If the "DraggablePanel/Grid" child is missing, no rows are built and the scroll
            // values stay at zero.
            Transform grid = transform.FindChild("DraggablePanel" + "/" + "Grid");

            if (grid != null)
            {
                for (int i = 0; i < RANKING_LIST_NUM; i++)
                {
                    GameObject tmp = NGUITools.AddChild(grid.gameObject, m_RankingPanel_Prefab);
                    if (tmp != null)
                    {
                        // Zero-padded to two digits: 7 becomes Item_07, so every name up to
                        // Item_99 has the same length.
                        tmp.name = "Item_" + i.ToString("D2");
                        UIRankingPanel panel = tmp.GetComponent<UIRankingPanel>();
                        m_RankingPanelList[i] = panel;
                    }
                }
                Transform scrollView = transform.FindChild("DraggablePanel");
                if (scrollView != null)
                {
                    m_DraggablePanel = scrollView.gameObject.GetComponent<UIDraggablePanel>();

                    if (m_DraggablePanel != null)
                    {
                        // The clip range's y is the clip center, and the panel's local y is
                        // recorded alongside it.
                        m_OriginalClippingCenter_y = m_DraggablePanel.panel.clipRange.y;
                        m_OriginalLocalPosition_y = m_DraggablePanel.transform.localPosition.y;

                        if (m_DraggablePanel.verticalScrollBar != null && m_DraggablePanel.horizontalScrollBar != null)
                        {
                            m_DraggablePanel.UpdateScrollbars(true);
                            m_DraggablePanel.verticalScrollBar.scrollValue = 0f;
                        }
                    }
                }

                m_UIGrid = grid.gameObject.GetComponent<UIGrid>();
                if (m_UIGrid != null)
                {
                    m_UIGrid.Reposition();
                }

                // Rows stay hidden and static until a list is put into them by ChangeRankingMode.
                foreach (UIRankingPanel panel in m_RankingPanelList)
                {
                    panel.gameObject.isStatic = true;
                    NGUITools.SetActive(panel.gameObject, false);
                }
            }
        }

        //My Track表示
        {
            Transform myTrackRecords = transform.FindChild("Panel Middle" + "/" + "Icon");
            if (myTrackRecords != null)
            {
                for (int i = 0; i < 11; i++)
                {
                    m_MyTrackRecords[i] = myTrackRecords.FindChild("Sprite (rank_" + i.ToString("D2") + ")").gameObject;
                    if (m_MyTrackRecords[i] != null)
                    {
                        NGUITools.SetActive(m_MyTrackRecords[i], false);
                    }
                }
            }
        }
    }

    void OnPushClose()
    {
        // The steps run in order: fade out, switch the application state to MENU, close this
        // screen, fade back in, and only then release ButtonLock.
        OnButtonPush(() =>
        {
            App.UI.FadeOut(() =>
            {
                App.State.Change(ApplicationManager.STATE.MENU);
                this.Close();
                App.UI.FadeIn(() =>
                {
                    ButtonLock = false;
                });
            });
        });
    }

    //--------------------------------------------
    //  ランキングデータ更新
    //--------------------------------------------
    public void UpdateRanking(ref RankingData my_rank_data, System.Collections.Generic.List<RankingData> weekly_list, System.Collections.Generic.List<RankingData> top_100_list, System.Collections.Generic.List<RankingData> my_list, int total_count)
    {
        // The three lists are kept so the tab handlers can show any of them again without a new
        // request.
        m_MyRankingData     = my_rank_data;
        m_WeeklyRankingList = weekly_list;
        m_Top100RankingList = top_100_list;
        m_MyRankingList     = my_list;

		//文字を変える色の作成
		string roundBColor = ((int)(m_MyScoreColor.r * 255)).ToString("X2");
		string gRoundColor = ((int)(m_MyScoreColor.g * 255)).ToString("X2");
		string bRoundColor = ((int)(m_MyScoreColor.b * 255)).ToString("X2");

		//文字を変える色の作成
		string color = "[" + roundBColor + gRoundColor + bRoundColor + "]";

		// Each label holds a caption, a line break, a five-space indent and then the colored
		// value.
		m_MyNameLabel.text = App.UI.GetCommonMessage(Message.Common_msg.NAME) +  "\n" + "     " + color + SaveData.SystemSaveData.UserName + "[-]";
		// Ranks 1 to 9999 are shown as numbers. A rank of 0, a negative rank, or 10000 and above
		// show the out-of-rank text.
		if(my_rank_data.rank > 0 && 10000 > my_rank_data.rank) {
            m_MyRankLabel.text = App.UI.GetCommonMessage(Message.Common_msg.RANK) + "\n" + "     " + color + my_rank_data.rank.ToString() + App.UI.GetCommonMessage(Message.Common_msg.RANKING_RANK) + "[-]";
        } else {
            m_MyRankLabel.text = App.UI.GetCommonMessage(Message.Common_msg.RANK) + "\n" + "     " + color + App.UI.GetCommonMessage(Message.Common_msg.RANKING_OUT_OF_RANK) + "[-]";
        }
        m_MyHighScoreLabel.text = App.UI.GetCommonMessage(Message.Common_msg.BEST_SCORE) + "\n" + "     " + color + App.GameControl.RankingHighScore + "[-]";
        // The strict bounds exclude NONE and MAX, so only values in between select one of the
        // cached icons.
        if (SaveData.SystemSaveData.TrackRecord > SaveData.TRACK_RECORD.NONE && SaveData.SystemSaveData.TrackRecord < SaveData.TRACK_RECORD.MAX)
        {
            if (m_MyTrackRecords[(int)SaveData.SystemSaveData.TrackRecord] != null)
            {
                NGUITools.SetActive(m_MyTrackRecords[(int)SaveData.SystemSaveData.TrackRecord], true);
            }
        }

        // The weekly list is shown first, which matches the weekly tab highlighted in OnEnter.
        ChangeRankingMode(weekly_list);
    }

    //--------------------------------------------
    //  ランキングデータの表示切り替え
    //--------------------------------------------
    private void ChangeRankingMode(System.Collections.Generic.List<RankingData> list)
    {
        // A null list, as happens when a tab is pressed before any data has arrived, leaves the
        // rows unchanged.
        if (list == null)
        {
            return;
        }

        for (int i = 0; i < RANKING_LIST_NUM; i++)
        {
            m_RankingPanelList[i].gameObject.isStatic = false;
            // Rows at or past the list length are hidden. A list of 12 entries shows rows 0 to 11
            // and hides rows 12 to 99.
            if (list.Count <= i)
            {
                NGUITools.SetActive(m_RankingPanelList[i].gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_RankingPanelList[i].gameObject, true);
                SaveData.TRACK_RECORD trackRecord = SaveData.TRACK_RECORD.NONE;
                int record = 0;
                if (int.TryParse(list[i].track_record, out record))
                {
                    trackRecord = (SaveData.TRACK_RECORD)record;
                }
                // A row is highlighted as the player's own only when both its name and its score
                // match the stored data.
                bool is_my_name = (list[i].name == m_MyRankingData.name &&
                                    list[i].score == m_MyRankingData.score);
                m_RankingPanelList[i].SetRankScore(list[i].rank, list[i].name, list[i].score, trackRecord, is_my_name);
            }
        }
        m_UIGrid.Reposition();

        for (int i = 0; i < RANKING_LIST_NUM; i++)
        {
            m_RankingPanelList[i].gameObject.isStatic = true;
        }
    }

    private void ResetRankingDisp()
    {
        m_WeeklyButton.SetActiveButton(false);
        m_MyRankingButton.SetActiveButton(false);
        m_TopLankerButton.SetActiveButton(false);

        // Only the y values are restored, while x, z and the clip size are kept. Position and clip
        // center are reset together so the list reappears at its top.
        m_DraggablePanel.transform.localPosition = new Vector3(m_DraggablePanel.transform.localPosition.x, m_OriginalLocalPosition_y, m_DraggablePanel.transform.localPosition.z);
        m_DraggablePanel.panel.clipRange = new Vector4(m_DraggablePanel.panel.clipRange.x, m_OriginalClippingCenter_y, m_DraggablePanel.panel.clipRange.z, m_DraggablePanel.panel.clipRange.w);
    }



    void OnPushMyRanking()
    {
        // Every tab handler clears all three highlights, highlights its own button, and shows the
        // list stored by the last UpdateRanking.
        ResetRankingDisp();
        m_MyRankingButton.SetActiveButton(true);
        ChangeRankingMode(m_MyRankingList);
    }

    void OnPushWeeklyRanking()
    {
        ResetRankingDisp();
        m_WeeklyButton.SetActiveButton(true);
        ChangeRankingMode(m_WeeklyRankingList);
    }

    void OnPushTopRankerRanking()
    {
        ResetRankingDisp();
        m_TopLankerButton.SetActiveButton(true);
        ChangeRankingMode(m_Top100RankingList);
    }
}
