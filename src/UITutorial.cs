/*
 * Tutorial overlay that shows one of three panels per Open, advancing on each close and pausing
 * the game while shown. m_CurrentCount lives only on this component and is reset in Awake, and the
 * third close records HasFinishedTutorial in save data.
 */
using UnityEngine;

public class UITutorial : UIController
{
    private const float ANIMATION_TIME = 0.25f;
    private const int MAX_PANEL_NUM = 3;

    [SerializeField]
    UnityEngine.Vector3 m_FromPosition;

    [SerializeField]
    UnityEngine.Vector3 m_ToPosition;

    [SerializeField]
    UISprite[] m_Panels;
    [SerializeField]
    UILabel m_PanelNumber;
    private int m_CurrentCount;
    private string m_SpriteName =  "bg_howto";

    private void Awake()
    {
        m_CurrentCount = 0;
    }

    private void Start()
    {

    }

    private void Update()
    {

    }

    /// <summary>
    /// For non-Japanese languages, swaps in an English sprite named from the base name and a
    /// two-digit index, e.g. index 1 gives bg_howto_en_01, and resizes the panel to it.
    /// </summary>
    private void ModifyUIByLanguage(int index)
    {
        if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
        {
            string spriteName = m_SpriteName + "_en_" + index.ToString("D2");
            m_Panels[index].spriteName = spriteName;

            UIAtlas.Sprite field_board = m_Panels[index].atlas.GetSprite(spriteName);
            m_Panels[index].gameObject.transform.localScale = new Vector3(field_board.outer.width * 1.0f, field_board.outer.height * 1.0f, 1.0f);
        }
    }


    public override void Open()
    {
        base.Open();

        // Once all panels have been shown, opening just closes again.
        if (m_CurrentCount >= MAX_PANEL_NUM)
        {
            Close();
            return;
        }

        // Setting timeScale to 0 pauses scaled time until OnPushClose sets it back to 1.
        Time.timeScale = 0;
        for (int i = 0; i < MAX_PANEL_NUM; ++i )
        {
            ModifyUIByLanguage(i);
            m_Panels[i].gameObject.SetActive(false);
        }
        m_Panels[m_CurrentCount].gameObject.SetActive(true);
        m_PanelNumber.text = (m_CurrentCount+1).ToString();

        this.transform.localPosition = m_FromPosition;
        TweenPosition.Begin(this.gameObject, ANIMATION_TIME, m_ToPosition);
    }

    public void OnPushClose()
    {
        Time.timeScale = 1;
        m_CurrentCount++;
        // Equality means the save happens once, on the close of the third panel.
        if( m_CurrentCount == MAX_PANEL_NUM )
        {
            CustomSaveData.save_field.HasFinishedTutorial = true;
            CustomSaveData.Save();
        }
        Close();
    }
}
