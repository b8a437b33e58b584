// Stand-in for the device's web view plug-in (WebViewObject), written for this project's callers only: keeps what it was told.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> m_Callback;

    public string Url { get; private set; }
    public int Left { get; private set; }
    public int Top { get; private set; }
    public int Right { get; private set; }
    public int Bottom { get; private set; }
    public bool Visible { get; private set; }

    public void Init(Action<string> callback) { m_Callback = callback; }

    public void LoadURL(string url)
    {
        Url = url;
        Debug.Log("WebView " + url);
    }

    public void SetMargins(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

    public void SetVisibility(bool visible) { Visible = visible; }

    /// <summary>Host part: a message from the page, passed to the callback given to Init.</summary>
    public void OnPageMessage(string message)
    {
        if (m_Callback != null) { m_Callback(message); }
    }
}
