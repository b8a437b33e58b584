using UnityEngine;

/// <summary>
/// The application's states. The host starts it; it loads the save data, and each change closes
/// the screen of the state left and opens the one of the new state.
/// </summary>
public class ApplicationManager : MonoBehaviour
{
    public enum STATE
    {
        MENU,
        FORTUNETELLING,
        ROBBY,
        GAME,
        RESULT,
        RANKING,
    }

    public static MessageData.LANGUAGE CurrentLanguage
    {
        get
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Japanese: return MessageData.LANGUAGE.JAPAN;
                case SystemLanguage.Chinese: return MessageData.LANGUAGE.CHINESE;
                case SystemLanguage.Korean: return MessageData.LANGUAGE.KOREAN;
                default: return MessageData.LANGUAGE.ENGLISH;
            }
        }
    }

    [SerializeField]
    private UIRankingOld m_RankingScreen;

    private bool m_HasState;
    private bool m_HasShownResult;

    public STATE CurrentStateNo { get; private set; }

    private void Awake()
    {
        SaveData.Load();
        CustomSaveData.Load();
    }

    public void Change(STATE state)
    {
        if (m_HasState && state == CurrentStateNo) { return; }
        if (m_HasState) { Exit(CurrentStateNo); }
        m_HasState = true;
        CurrentStateNo = state;
        Debug.Log("State " + state);

        switch (state)
        {
            case STATE.MENU:
                App.UI.Menu.Open();
                App.UI.Ranking.Open();
                App.UI.SoundController.Open();
                if (!string.IsNullOrEmpty(App.GameControl.MenuBGM_Key))
                {
                    App.Sound.PlayBGM(App.GameControl.MenuBGM_Key, 1.0f, SoundManager.SOUND_KIND.BGM_00);
                }
                break;
            case STATE.FORTUNETELLING:
                App.UI.FortuneTelling.Open();
                break;
            case STATE.ROBBY:
                App.UI.Robby.Open();
                break;
            case STATE.GAME:
                App.GameControl.StartRun();
                break;
            case STATE.RESULT:
                App.UI.Result.Open();
                // The engine starts the screen once; a later result starts it again for that run.
                if (m_HasShownResult) { App.UI.Result.Start(); }
                m_HasShownResult = true;
                break;
            case STATE.RANKING:
                m_RankingScreen.Open();
                break;
        }
        // A screen that a fade-out led to is shown again.
        App.UI.FadeIn();
    }

    private void Exit(STATE state)
    {
        switch (state)
        {
            case STATE.MENU: App.UI.Menu.Close(); break;
            case STATE.FORTUNETELLING: App.UI.FortuneTelling.Close(); break;
            case STATE.ROBBY: App.UI.Robby.Close(); break;
            case STATE.GAME: App.GameControl.EndRun(); break;
            case STATE.RESULT: App.UI.Result.Close(); break;
            case STATE.RANKING: m_RankingScreen.Close(); break;
        }
    }
}
