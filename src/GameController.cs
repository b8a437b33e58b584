using System;
using UnityEngine;

/// <summary>
/// Runs the game: starts and ends a run, pauses it on the back key, and answers the screens'
/// requests for the run's results and share texts.
/// </summary>
public class GameController : GameControllerBase
{
    /// <summary>Total distance at which the earth counts as fully regenerated.</summary>
    private const float EARTH_REGENERATION_DISTANCE = 100000f;

    public static GameController instance;

    /// <summary>A run ends only by the runner's death.</summary>
    public static bool IsGameOver
    {
        get { return instance != null && instance.CurrentCharacter != null && instance.CurrentCharacter.IsDead; }
    }

    [SerializeField]
    private CharacterList m_CharacterList;
    [SerializeField]
    private GameObject m_CharacterPrefab;

    public CharacterModel[] CharacterModels;
    public Character CurrentCharacter;
    private float m_TimeScaleBeforePause = 1;

    private void Awake()
    {
        instance = this;
        CharacterModels = Array.ConvertAll(m_CharacterList.Param, data => new CharacterModel(data));
    }

    private void Update()
    {
        if (App.State.CurrentStateNo == ApplicationManager.STATE.GAME && Input.GetKeyDown(KeyCode.Escape)
            && !App.UI.PauseMenu.gameObject.activeSelf)
        {
            App.UI.PauseMenu.Open();
            m_TimeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0;
        }
    }

    /// <summary>A new runner on a reset world; it starts running when the start effect ends.</summary>
    public void StartRun()
    {
        ClearRun();
        Time.timeScale = 1;
        CurrentCharacter = ((GameObject)Instantiate(m_CharacterPrefab)).GetComponent<Character>();
        Singleton<BackgroundManager>.I.Reset();
        Singleton<CameraMove>.I.Reset();
        Singleton<EffectManager>.I.Reset();
        Generator.I.Reset();
        Singleton<FlowerManager>.I.Reset();

        GameUIManager.I.gameObject.SetActive(true);
        GameUIManager.I.SetDistance(0);
        GameUIManager.I.SetCoin(0);
        GameUIManager.I.SetStaminaRatio(0);
        GameUIManager.I.DeleteBoostIcons();

        if (!CustomSaveData.save_field.HasFinishedTutorial)
        {
            App.UI.Tutorial.Open();
        }
        Character character = CurrentCharacter;
        Singleton<EffectManager>.I.ShowStart(() => character.enabled = true);
    }

    /// <summary>The runner stops and the run's screens close; the runner stays for the result.</summary>
    public void EndRun()
    {
        if (CurrentCharacter != null) { CurrentCharacter.enabled = false; }
        GameUIManager.I.gameObject.SetActive(false);
        if (App.UI.Tutorial.gameObject.activeSelf) { App.UI.Tutorial.Close(); }
        Time.timeScale = 1;
    }

    private void ClearRun()
    {
        if (CurrentCharacter != null) { Destroy(CurrentCharacter.gameObject); }
        CurrentCharacter = null;
    }

    private void Retry()
    {
        if (App.State.CurrentStateNo == ApplicationManager.STATE.GAME)
        {
            StartRun();
        }
        else
        {
            App.State.Change(ApplicationManager.STATE.GAME);
        }
    }

    public float GetPlayerDistance()
    {
        return CurrentCharacter != null ? CurrentCharacter.CurrentDistance : 0f;
    }

    public int GetPlayerHappyPoint()
    {
        return CurrentCharacter != null ? CurrentCharacter.CurrentCoin : 0;
    }

    /// <summary>Percent of the way to a regenerated earth, from all distance ever run.</summary>
    public float GetEarthRegenerationRateAtFloat()
    {
        return Mathf.Min(100f, CustomSaveData.save_field.totalDistance * 100f / EARTH_REGENERATION_DISTANCE);
    }

    /// <summary>The common share text, or in result mode the result text with this run's distance.</summary>
    public string ShareMessage(bool resultMode)
    {
        if (!resultMode) { return App.UI.GetGameMessage(Message.Game_msg.COMMON_SNS_MSG); }
        return string.Format(App.UI.GetGameMessage(Message.Game_msg.RESULT_SNS_00_MSG), (int)GetPlayerDistance());
    }

    // A fade away from the run begins: the runner stops.
    private void OnRequestTitleFadeStart() { EndRun(); }
    private void OnRequestRobbyFadeStart() { EndRun(); }
    private void OnRequestStageSelectFadeStart() { EndRun(); }
    private void OnRequestRetryFadeStart() { EndRun(); }
    private void OnRequestNextStageFadeStart() { EndRun(); }

    // Faded out: leaving for the title or the lobby takes the runner away; this game has no stages,
    // so stage select is the lobby and the next stage is a new run.
    private void OnCompleteTitleFadeOut() { ClearRun(); }
    private void OnCompleteRobbyFadeOut() { ClearRun(); }
    private void OnCompleteRetryFadeOut() { Retry(); }
    private void OnCompleteNextStageFadeOut() { Retry(); }

    private void OnCompleteStageSelectFadeOut()
    {
        ClearRun();
        App.State.Change(ApplicationManager.STATE.ROBBY);
    }

    /// <summary>The new run is shown: the result panel that led to it goes.</summary>
    private void OnCompleteNextStageFadeIn()
    {
        foreach (UIResultClear result in FindObjectsOfType(typeof(UIResultClear)))
        {
            result.Close();
        }
    }

    /// <summary>Time goes on as it did when the pause menu opened (a tutorial panel keeps it stopped).</summary>
    private void OnRequestClosePauseMenu()
    {
        Time.timeScale = m_TimeScaleBeforePause;
    }

    private void OnRequestCreateRankingData()
    {
        OnRequestCreateRankingSendData();
    }

    private void OnRequestCreateRankingSendData()
    {
        SaveData.SystemSaveData.CurrentRankingPoint = CurrentCharacter != null ? (int)GetPlayerDistance() : RankingController.ERROR_SCORE;
    }

    private void OnRequestCreateFacebookInfo() { Facebook.Description = ShareMessage(false); }
    private void OnRequestCreateResultFacebookInfo() { Facebook.Description = ShareMessage(true); }
    private void OnRequestCreateTwitterMessage() { TwitterMessage = ShareMessage(false); }
    private void OnRequestCreateResultTwitterMessage() { TwitterMessage = ShareMessage(true); }
    private void OnRequestCreateLineMessage() { LineMessage = ShareMessage(false); }
    private void OnRequestCreateResultLineMessage() { LineMessage = ShareMessage(true); }
    private void OnRequestCreateWhatsAppMessage() { WhatsAppMessage = ShareMessage(false); }
    private void OnRequestCreateResultWhatsAppMessage() { WhatsAppMessage = ShareMessage(true); }
}
