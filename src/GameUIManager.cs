using UnityEngine;

/// <summary>
/// The HUD of a run: distance, coins, the used share of stamina and the boost icons.
/// </summary>
public class GameUIManager : Singleton<GameUIManager>
{
    [SerializeField]
    private UILabel m_DistanceLabel;
    [SerializeField]
    private UILabel m_CoinLabel;
    [SerializeField]
    private UIFilledSprite m_StaminaGauge;
    [SerializeField]
    private GameObject[] m_BoostIcons;

    /// <summary>The HUD is shown only during a run.</summary>
    private void Start()
    {
        gameObject.SetActive(App.State.CurrentStateNo == ApplicationManager.STATE.GAME);
    }

    public void SetDistance(float distance)
    {
        m_DistanceLabel.text = ((int)distance).ToString() + "m";
    }

    public void SetCoin(int coin)
    {
        m_CoinLabel.text = coin.ToString();
    }

    public void SetStaminaRatio(float ratio)
    {
        m_StaminaGauge.fillAmount = ratio;
    }

    public void ShowBoostIcon(int index)
    {
        m_BoostIcons[index].SetActive(true);
    }

    public void DeleteBoostIcons()
    {
        foreach (var icon in m_BoostIcons)
        {
            icon.SetActive(false);
        }
    }
}
