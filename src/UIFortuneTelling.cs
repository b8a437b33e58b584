using UnityEngine;

/// <summary>
/// Fortune screen shown on the first start of a day; closing it gives the camera back and opens
/// the title menu.
/// </summary>
public class UIFortuneTelling : UIController
{
    private void OnPushClose()
    {
        OnButtonPush(() =>
        {
            App.UI.SetUICameraFortuneEnd(true);
            App.State.Change(ApplicationManager.STATE.MENU);
        });
    }
}
