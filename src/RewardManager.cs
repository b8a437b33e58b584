/*
 * Shows an install hint in a native message, records which of the configured packages are
 * installed, and stores the time of the last social post.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hints about other apps to install, which of them are installed, and when the player last shared.
/// </summary>
public class RewardManager : Singleton<RewardManager>
{
    [SerializeField]
    private string[] m_HintPackages = { "jp.naver.line.android", "com.whatsapp" };

    public readonly List<string> InstalledPackages = new List<string>();

    public void ShowInstallHint(Action onComplete)
    {
        Native.ShowMessage(App.UI.GetGameMessage(Message.Game_msg.GAME_TITLE),
                           App.UI.GetGameMessage(Message.Game_msg.HINT_INSTALL),
                           App.UI.GetCommonMessage(Message.Common_msg.BUTTON_OK));
        // onComplete is called as soon as ShowMessage returns.
        onComplete();
    }

    public void CheckInstalledPackage()
    {
        // Cleared first so that repeated checks do not leave duplicates.
        InstalledPackages.Clear();
        InstalledPackages.AddRange(Array.FindAll(m_HintPackages, Native.checkInstallPackage));
    }

    public void UpdateSNSPostDate()
    {
        // The round-trip format keeps the local time together with its offset.
        PlayerPrefs.SetString(Property.SaveVersion() + "SNS_POST_DATE", DateTime.Now.ToString("o"));
        PlayerPrefs.Save();
    }
}
