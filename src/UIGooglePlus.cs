using UnityEngine;

/// <summary>
/// Google+ share screen; in result mode the share text tells this run's distance.
/// </summary>
public class UIGooglePlus : UIController
{
    public bool ResultMode { get; set; }

    public void OnPushShare()
    {
        App.UI.PostGooglePlus(App.GameControl.ShareMessage(ResultMode));
    }
}
