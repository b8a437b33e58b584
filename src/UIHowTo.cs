using UnityEngine;

/// <summary>
/// How-to-play screen. Whoever opens it gets its close button, as OnPushCloseHowTo.
/// </summary>
public class UIHowTo : UIController
{
    [SerializeField]
    private UIButtonMessage m_CloseButtonMessage;

    public void SetCloseButtonCallbackTarget(GameObject target)
    {
        m_CloseButtonMessage.target = target;
        m_CloseButtonMessage.functionName = "OnPushCloseHowTo";
    }
}
