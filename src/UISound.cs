/*
 * Sound settings panel with two slide switches, one for background music and one for sound
 * effects. Open reloads save data and moves both switches to the saved states. Each push flips one
 * saved flag, applies it, animates the switch and saves at once.
 */
using System;
using UnityEngine;

public class UISound : UIController
{
    [SerializeField]
    private GameObject m_SwitchBGM;

    [SerializeField]
    private UISprite m_SwitchBGM_On;

    [SerializeField]
    private UISprite m_SwitchBGM_Off;

    [SerializeField]
    private GameObject m_SwitchSE;

    [SerializeField]
    private UILabel m_SESwitchTitleLabel;

    [SerializeField]
    private UISprite m_SwitchSE_On;

    [SerializeField]
    private UISprite m_SwitchSE_Off;

    /// <summary>
    /// Local x offset of a switch knob: plus for on and minus for off, e.g. 90 and -90 by default.
    /// </summary>
    [SerializeField]
    private float moveWidth = 90.0f;

    void Start()
    {
    }

    public override void Open()
    {
        base.Open();
        SaveData.Load();
        AdjustForBGMUI();
        AdjustForSEUI();

        ModifyUIByLanguage();
    }

    /// <summary>
    /// Only the sound-effects switch title changes for non-Japanese languages.
    /// </summary>
    private void ModifyUIByLanguage()
    {
        if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
        {
            m_SESwitchTitleLabel.text = "SFX";
        }
    }

    public override void Close()
    {
        base.Close();
        ButtonLock = false;
     }

    private void OnClose()
    {
        Close();
    }

    /// <summary>
    /// Turning music on restarts the menu BGM when its key is set; turning it off calls StopAll
    /// rather than stopping only the menu track.
    /// </summary>
    private void OnPushBGM()
    {
        SaveData.SystemSaveData.BGEnabled = !SaveData.SystemSaveData.BGEnabled;

        if (SaveData.SystemSaveData.BGEnabled)
        {
            string key = App.GameControl.MenuBGM_Key;
            if (!string.IsNullOrEmpty(key))
            {
                App.Sound.PlayBGM(key, 1.0f, SoundManager.SOUND_KIND.BGM_00);
            }
        }
        else
        {
            App.Sound.StopAll();
        }
        AdjustForBGMUI();
        SaveData.Save();
    }

    /// <summary>
    /// Only the flag and the switch change here; no sound is started or stopped.
    /// </summary>
    private void OnPushSE()
    {
        SaveData.SystemSaveData.SEEnabled = !SaveData.SystemSaveData.SEEnabled;
        AdjustForSEUI();
        SaveData.Save();
    }

    /// <summary>
    /// Tweens the knob over 0.2 seconds in local space at z -1, and only when the tween completes
    /// swaps the on and off sprites between white and clear, so the label changes after the slide.
    /// </summary>
    private void AdjustForBGMUI() 
    {
        if (SaveData.SystemSaveData.BGEnabled)
        {
            iTween.MoveTo(m_SwitchBGM, iTween.Hash("position", new Vector3(moveWidth, 0, -1), "time", 0.2f,"islocal",true,"oncomplete", new Action (()=>{ 
                m_SwitchBGM_On.color = Color.white; 
                m_SwitchBGM_Off.color = Color.clear;
        }) ));
        }
        else 
        {
            iTween.MoveTo(m_SwitchBGM, iTween.Hash("position", new Vector3(-moveWidth, 0, -1), "time", 0.2f, "islocal", true, "oncomplete", new Action(() =>
            {
                m_SwitchBGM_On.color = Color.clear;
                m_SwitchBGM_Off.color = Color.white;
            })));
        }
    }

    private void AdjustForSEUI()
    {
        if (SaveData.SystemSaveData.SEEnabled)
        {
            iTween.MoveTo(m_SwitchSE, iTween.Hash("position", new Vector3(moveWidth, 0, -1), "time", 0.2f, "islocal", true, "oncomplete", new Action(() =>
            { 
                m_SwitchSE_On.color = Color.white; 
                m_SwitchSE_Off.color = Color.clear;
            })));
        }
        else
        {
            iTween.MoveTo(m_SwitchSE, iTween.Hash("position", new Vector3(-moveWidth, 0, -1), "time", 0.2f, "islocal", true, "oncomplete", new Action(() =>
            { 
                m_SwitchSE_On.color = Color.clear; 
                m_SwitchSE_Off.color = Color.white; 
            })));
        }
    }
}
