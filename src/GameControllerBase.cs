using System;
using UnityEngine;

/// <summary>
/// Settings of this build of the game: store, screen mode, sounds and the share texts.
/// </summary>
public class GameControllerBase : MonoBehaviour
{
    public enum MARKET
    {
        GOOGLE,
        AU_ONE,
        T_STORE,
    }

    [Serializable]
    public class FacebookInfo
    {
        public string LinkName;
        public string LinkURL;
        public string Description;
        public string PictureURL;
    }

    /// <summary>The store this build is made for.</summary>
    public static MARKET Market = MARKET.GOOGLE;

    public bool LandscapeMode;
    public bool AddisUp;
    public string MenuBGM_Key = "BGM_MENU";
    public bool UseStageSelect;
    public FacebookInfo Facebook = new FacebookInfo();
    public string TwitterMessage;
    public string LineMessage;
    public string WhatsAppMessage;

    public int RankingHighScore { get { return CustomSaveData.save_field.highestDistance; } }

    public static MARKET GetMarketKind()
    {
        return Market;
    }

    public static string MarketName()
    {
        return Market.ToString().ToLower();
    }
}
