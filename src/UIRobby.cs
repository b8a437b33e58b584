/*
 * Lobby screen showing the chosen character, its level and name, and the coin total, all read from
 * CustomSaveData. Update polls the saved character ID, refreshes the sprite through UpdateStatus
 * when it changes, and rewrites the labels every frame. OnLevelUp plays one effect prefab chosen
 * by level and language, and that effect's tween calls OnFinishLvUpEffect back to destroy it. Open
 * and OnLevelUp both re-run the achievement check against the saved level array.
 */
using System;
using UnityEngine;

public class UIRobby : UIController
{
    /// <summary>
    /// Serialized group of the character sprite and its level and name labels, assigned in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    private class InnerCharacter
    {
        public UISprite sprite;
        public UILabel lvLabel;
        public UILabel nameLabel;
    }

    private bool m_IsShowingStatus = false;

    [SerializeField] private UILabel m_CoinLabel;
    private int myCharacterID;
    [SerializeField] private InnerCharacter m_Character;
    [SerializeField] private CharacterList m_CharacterList;
    [SerializeField] private GameObject m_EarthBackground;
    [SerializeField] private GameObject m_MoonBackground;
    [SerializeField] private GameObject m_SampleAdd;

    [SerializeField]
    private GameObject m_LvUpEffect_Prefab;
    [SerializeField]
    private GameObject m_LvMaxEffect_Prefab;
    [SerializeField]
    private GameObject m_UnlockEffect_Prefab;

    [SerializeField]
    private GameObject m_LvUpEffectEn_Prefab;
    [SerializeField]
    private GameObject m_LvMaxEffectEn_Prefab;
    [SerializeField]
    private GameObject m_UnlockEffectEn_Prefab;

    private GameObject m_Effect;

    /// <summary>
    /// Each background prefab is instantiated as an inactive child at the prefab's own local
    /// position; the sample object is added only in non-release builds.
    /// </summary>
    private void Awake()
    {
        //  背景1
        GameObject earth = NGUITools.AddChild(this.gameObject, m_EarthBackground);
        earth.transform.localPosition = m_EarthBackground.transform.localPosition;
        NGUITools.SetActive(earth, false);
        // 背景2
        GameObject moon = NGUITools.AddChild(this.gameObject, m_MoonBackground);
        moon.transform.localPosition = m_MoonBackground.transform.localPosition;
        NGUITools.SetActive(moon, false);

        if (!Property.release)
        {
            GameObject sample = NGUITools.AddChild(this.gameObject, m_SampleAdd);
            sample.transform.localPosition = m_SampleAdd.transform.localPosition;
            sample.transform.localScale = m_SampleAdd.transform.localScale;
            NGUITools.SetActive(sample, false);
        }
    }

    private void Update()
    {
        // Comparing against the cached ID means the sprite and its scale are rebuilt only when the
        // saved selection changes, while the labels below are rewritten every frame.
        if (myCharacterID != CustomSaveData.save_field.myCharacterID)
        {
            UpdateStatus();
        }
        m_CoinLabel.text = CustomSaveData.save_field.myHappyPoint.ToString();
        // myCharacterID indexes both the saved level array and the controller's model list, so
        // each needs an entry for it.
        m_Character.lvLabel.text = CustomSaveData.save_field.charactersLv[myCharacterID].ToString();
        m_Character.nameLabel.text = GameController.instance.CharacterModels[myCharacterID].Name;
    }

    public override void Open()
    {
        base.Open();

        // Runs UpdateStatus now rather than waiting for Update, which would skip it if the saved
        // ID already matched the cached one.
        UpdateStatus();
        m_Character.lvLabel.text = CustomSaveData.save_field.charactersLv[myCharacterID].ToString();

        Singleton<RewardManager>.I.CheckInstalledPackage();
        CheckAndUnlockAchievements();
    }

    /// <summary>
    /// Sizes the sprite transform to the atlas entry's outer pixel size before switching the name,
    /// e.g. a 120 by 90 entry gives local scale (120, 90, 1).
    /// </summary>
    void UpdateStatus()
    {
        myCharacterID = CustomSaveData.save_field.myCharacterID;
        
        //キャラの大きさが統一されてないので、暫定的に、キャラの大きさに合わせるように改修
        string currnt_sname = m_CharacterList.Param[myCharacterID].SpriteName;
        UIAtlas.Sprite currnt_characterSprite = m_Character.sprite.atlas.GetSprite(currnt_sname);
        m_Character.sprite.transform.localScale = new Vector3( currnt_characterSprite.outer.width*1.0f, currnt_characterSprite.outer.height*1.0f, 1.0f);

        m_Character.sprite.spriteName = m_CharacterList.Param[myCharacterID].SpriteName;
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Stops the menu BGM when its key is set, then fades out for one second and switches to the
    /// game state; no fade in or unlock happens here.
    /// </summary>
    private void OnPushGameStart()
    {
		this.OnButtonPush(() =>
        {
            string key = App.GameControl.MenuBGM_Key;
            if (!string.IsNullOrEmpty(key))
            {
                App.Sound.StopBGM(key, 1.0f, SoundManager.SOUND_KIND.BGM_00);
            }
            App.UI.FadeOut(() =>
            {
                App.State.Change(ApplicationManager.STATE.GAME);
            }, 1.0f);
        });
    }

    private void OnPushBack()
    {
        this.OnButtonPush(() =>
        {
            // The lock is set again inside the callback and cleared only after the fade-out
            // callback has switched to the menu state.
            ButtonLock = true;
            App.UI.FadeOut(() =>
            {
                App.UI.FadeIn(null, 1.0f);
                App.State.Change(ApplicationManager.STATE.MENU);
                ButtonLock = false;
            }, 1.0f);
        });
    }

    /// <summary>
    /// キャラのレベルをあげた時に、演出を出したい場合はここを拡張して下さい。
    /// </summary>
    public void OnLevelUp( int lv )
    {
        // Any effect still playing is destroyed first, so at most one effect exists at a time.
        if (m_Effect != null )
        {
            NGUITools.Destroy(m_Effect);
            m_Effect = null;
        }
        
        // The max-level check comes first, then level 1 picks the unlock effect, and every other
        // level picks the level-up effect; each has an English prefab used whenever the language
        // is not Japanese.
        if ( lv == CharacterModel.MAX_LEVEL)
        {
            if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
            {
                m_Effect = NGUITools.AddChild(this.gameObject, m_LvMaxEffectEn_Prefab);
            }
            else
            {
                m_Effect = NGUITools.AddChild(this.gameObject, m_LvMaxEffect_Prefab);
            }
                
        }
        else if (lv == 1)
        {
            if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
            {
                m_Effect = NGUITools.AddChild(this.gameObject, m_UnlockEffectEn_Prefab);
            }
            else
            {
                m_Effect = NGUITools.AddChild(this.gameObject, m_UnlockEffect_Prefab);
            }
                
        }
        else
        {
            if (ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
            {
                m_Effect = NGUITools.AddChild(this.gameObject, m_LvUpEffectEn_Prefab);
            }
            else
            {
                m_Effect = NGUITools.AddChild(this.gameObject, m_LvUpEffect_Prefab);
            }
                
        }
        // Every effect is placed at the level-up prefab's local position. The prefab needs a child
        // named Callback with a TweenScale, whose finish calls OnFinishLvUpEffect by name.
        m_Effect.transform.localPosition = m_LvUpEffect_Prefab.transform.localPosition;
        TweenScale scale = m_Effect.transform.FindChild("Callback").GetComponent<TweenScale>();
        scale.eventReceiver = this.gameObject;
        scale.callWhenFinished = "OnFinishLvUpEffect";
        NGUITools.SetActive(m_Effect,true);

        CheckAndUnlockAchievements();
    }
    public void OnFinishLvUpEffect()
    {
        NGUITools.Destroy(m_Effect);
        m_Effect = null;
    }

    /// <summary>
    /// Levels at indices 1 to 4 above zero each unlock one achievement, so the array needs at least
    /// five entries.
    /// </summary>
    private void CheckAndUnlockAchievements()
    {
        if (CustomSaveData.save_field.charactersLv[1] > 0)
        {
            Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID_1", 100);
        }

        if (CustomSaveData.save_field.charactersLv[2] > 0)
        {
            Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID_2", 100);
        }

        if (CustomSaveData.save_field.charactersLv[3] > 0)
        {
            Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID_3", 100);
        }

        if (CustomSaveData.save_field.charactersLv[4] > 0)
        {
            Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID_4", 100);
        }

        // isFullyLevelUp survives only if every level equals MAX_LEVEL, and hasFullyLevelUp
        // becomes true if any does. Example: levels {MAX_LEVEL, 2, 0, 0, 0} set only
        // hasFullyLevelUp.
        bool isFullyLevelUp = true;
        bool hasFullyLevelUp = false;
        for (int i = 0; i < CustomSaveData.save_field.charactersLv.Length; i++)
        {
            if (CustomSaveData.save_field.charactersLv[i] != CharacterModel.MAX_LEVEL)
            {
                isFullyLevelUp = false;
            }
            if (CustomSaveData.save_field.charactersLv[i] == CharacterModel.MAX_LEVEL)
            {
                hasFullyLevelUp = true;
            }
        }

        if (isFullyLevelUp)
        {
            Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID_ALL_MAX_LEVEL", 100);
        }
        if (hasFullyLevelUp)
        {
            Singleton<GooglePlayGameService>.GetInstance().UnlockAchievement("YOUR_ACHIEVEMENT_ID_FIRST_MAX_LEVEL", 100);
        }

    }
}
