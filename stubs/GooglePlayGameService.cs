// Stand-in for the Play Games sign-in/achievements service, written for this project's callers only: records what it was asked.
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayGameService : MonoBehaviour
{
    public readonly HashSet<string> Unlocked = new HashSet<string>();
    public int AchievementsShown;

    /// <summary>The scene's instance, or a new one on a new GameObject("GooglePlayGameService").</summary>
    public static GooglePlayGameService GetInstance()
    {
        var found = FindObjectOfType<GooglePlayGameService>();
        return found != null ? found : new GameObject("GooglePlayGameService").AddComponent<GooglePlayGameService>();
    }

    public void UnlockAchievement(string achievementId, float progress)
    {
        Unlocked.Add(achievementId);
        Debug.Log("GooglePlayGameService.UnlockAchievement " + achievementId + " " + progress);
    }

    public void ShowAchievements()
    {
        AchievementsShown++;
        Debug.Log("GooglePlayGameService.ShowAchievements");
    }
}
