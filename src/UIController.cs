using System;
using UnityEngine;

/// <summary>
/// Base of every screen: Open shows it and frees its buttons, Close hides it. ButtonLock keeps a
/// second push from running while the first one's work is still going.
/// </summary>
public class UIController : MonoBehaviour
{
    public bool ButtonLock { get; set; }

    public virtual void Open()
    {
        gameObject.SetActive(true);
        ButtonLock = false;
        OnEnter();
    }

    public virtual void Close()
    {
        OnExit();
        gameObject.SetActive(false);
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
