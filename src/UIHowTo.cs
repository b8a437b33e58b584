using UnityEngine;

/// <summary>
/// How-to-play screen. Whoever opens it gets its close button, as OnPushCloseHowTo.
/// </summary>
public class UIHowTo : UIController
{
    [SerializeField]
    private UIButtonMessage m_CloseButtonMessage;

    private Transform m_Page;

    public void SetCloseButtonCallbackTarget(GameObject target)
    {
        m_CloseButtonMessage.target = target;
        m_CloseButtonMessage.functionName = "OnPushCloseHowTo";
    }

    /// <summary>
    /// It is one of the title menu's pages; opened while the title is closed (from the pause
    /// menu), it is shown from the centre anchor until it closes.
    /// </summary>
    public override void Open()
    {
        if (!transform.parent.gameObject.activeInHierarchy)
        {
            m_Page = transform.parent;
            transform.parent = App.UI.transform.FindChild("Anchor Center");
        }
        base.Open();
    }

    public override void Close()
    {
        base.Close();
        if (m_Page != null)
        {
            transform.parent = m_Page;
            m_Page = null;
        }
    }
}
