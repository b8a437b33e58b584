/*
 * Fills one ranking row: a rank label, name, score, a background colour and at most one
 * track-record badge. Awake caches the drag component and the background's starting colour, and
 * SetRankScore later restores that colour for ordinary ranks, so Awake must run before any
 * SetRankScore call. Each call hides everything the row could show before it sets its own state,
 * so rows can be filled again in any order.
 */
using UnityEngine;

public class UIRankingPanel : MonoBehaviour
{

	/// <summary>
	/// Length of the badge array. SetRankScore indexes this array by the integer value of the
	/// track-record enum, so every enum value other than NONE must be below this count.
	/// </summary>
	const int MAX_TRACK_RECORD_NUM = 11;
	
	[SerializeField]private UILabel m_NameLabel;	
	[SerializeField]private UILabel m_ScoreLabel;
	[SerializeField]private GameObject m_RankParentObject;	
	[SerializeField]private UILabel m_RankLabel;
	[SerializeField]private UISprite m_TopRankSprite;
	[SerializeField]private UISprite m_SecondRankSprite;
	[SerializeField]private UISprite m_ThirdRankSprite;
	[SerializeField]private UISprite m_Background;	
	[SerializeField]private Color    m_MyScoreStringColor = new Color(0,0,0);
	[SerializeField]private Color    m_FirstRankColor = new Color(255f, 80f, 80f);
	[SerializeField]private Color    m_SecondRankColor = new Color(82f,193f,255f);
	[SerializeField]private UISprite[] m_TrackRecords = new UISprite[MAX_TRACK_RECORD_NUM];
	private	UIDragPanelContents m_DragPanelContents;
	private Color m_BackgroundColor;

	void Awake()
	{
		m_DragPanelContents = gameObject.GetComponent<UIDragPanelContents>();
		// Captured once so that rows coloured for ranks 1 and 2 can later go back to the prefab's
		// own colour.
		m_BackgroundColor = m_Background.color;
	}

	/// <summary>
	/// Resets every child of the rank parent first, and ranks other than 1 and 2 get the row's own
	/// background colour back, so a row reused for a different rank never keeps an old rank display.
	/// </summary>
	public void SetRankScore(int rank, string name, string score, SaveData.TRACK_RECORD track_record = SaveData.TRACK_RECORD.NONE,  bool mine = false)
	{
		NGUITools.SetActiveChildren(m_RankParentObject, false);
		// Every branch shows the rank label with the same text, e.g. rank 5 gives 5 followed by
		// the common rank suffix; only the background colour differs.
		switch(rank){
			case 1:
				NGUITools.SetActive(m_RankLabel.gameObject, true);
				m_RankLabel.text = rank + App.UI.GetCommonMessage(Message.Common_msg.RANKING_RANK);
			  m_Background.color = m_FirstRankColor;
				break;
			case 2:
				NGUITools.SetActive(m_RankLabel.gameObject, true);
				m_RankLabel.text = rank + App.UI.GetCommonMessage(Message.Common_msg.RANKING_RANK);
			  m_Background.color = m_SecondRankColor;
				break;
			default:
				NGUITools.SetActive(m_RankLabel.gameObject, true);
				m_RankLabel.text = rank + App.UI.GetCommonMessage(Message.Common_msg.RANKING_RANK);
				m_Background.color = m_BackgroundColor;
				break;
		}
		if(mine){
			// Builds an NGUI colour tag from the inspector colour. Each channel in 0..1 is scaled
			// to 0..255 and written as two hex digits, so a red of 0.5 gives 127, which is "7F".
			// The trailing [-] closes the tag so only this text is tinted.
			int r = (int)(m_MyScoreStringColor.r*0xff);
			string rStr = r.ToString("X2");
			string gStr = ((int)(m_MyScoreStringColor.g*0xff)).ToString("X2");
			string bStr = ((int)(m_MyScoreStringColor.b*0xff)).ToString("X2");
			string colorCode  = "[" + rStr + gStr + bStr + "]"; 
			m_NameLabel.text = colorCode + name + "[-]";
			m_ScoreLabel.text = colorCode + score + "[-]";
		}
		else{
			m_NameLabel.text = name;
			m_ScoreLabel.text = score;
		}
		// Hides every badge before the one for this record is shown, so a row filled again keeps
		// no badge from an earlier call.
		foreach(var track_record_sprite in m_TrackRecords){
			NGUITools.SetActive(track_record_sprite.gameObject, false);
		}
		if(track_record != SaveData.TRACK_RECORD.NONE){
			NGUITools.SetActive(m_TrackRecords[(int)track_record].gameObject, true);
		}
	}

	public UIDragPanelContents DragPanelContents
	{
		get{ return m_DragPanelContents; }
	}
}
