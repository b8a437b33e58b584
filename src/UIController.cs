using System;
using UnityEngine;

/// <summary>
/// Base of every screen: Open shows it and frees its buttons, Close hides it. ButtonLock keeps a
/// second push from running while the first one's work is still going.
/// </summary>
public class UIController : MonoBehaviour
{
    private Transform m_Page;

    public bool ButtonLock { get; set; }

    /// <summary>
    /// A page of a closed screen (the title's how-to or share menu, opened from the pause menu or a
    /// result) is shown from the centre anchor until it closes.
    /// </summary>
    public virtual void Open()
    {
        if (transform.parent != null && !transform.parent.gameObject.activeInHierarchy)
        {
            m_Page = transform.parent;
            transform.parent = App.UI.transform.FindChild("Anchor Center");
        }
        gameObject.SetActive(true);
        ButtonLock = false;
        OnEnter();
    }

    public virtual void Close()
    {
        OnExit();
        gameObject.SetActive(false);
        if (m_Page != null)
        {
            transform.parent = m_Page;
            m_Page = null;
        }
    }

    protected virtual void OnEnter()
    {
    }

    protected virtual void OnExit()
    {
    }

    public void OnButtonPush(Action action)
    {
        if (ButtonLock) { return; }
        ButtonLock = true;
        action();
    }
}
