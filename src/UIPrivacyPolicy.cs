/*
 * Shows the privacy policy page in a webview created on each Open, passing the bundle identifier
 * as a query parameter, and turns native ads off while it is open. Close destroys the webview and
 * turns ads back on. Links raised by the page go to the system browser.
 */
using UnityEngine;

public class UIPrivacyPolicy : UIController {

	public const string POLICY_URL = "http://privacy.example/app/privacypolicy/";
	WebViewObject m_WebView;
	[SerializeField]
	private UIButtonMessage	m_CloseButtonMessage;		// 「閉じる」ボタンのメッセージ


	public override void Open()
    {
		m_WebView = App.CreateWebView( POLICY_URL + "?app=" + Property.BundleIdentifier, OnEvent, true);
		if (m_WebView != null)
		{
			// スマートフォン等で表示位置を調整
			float baseRate = 0.2f;
			if (App.GameControl.LandscapeMode)
			{
				baseRate = 0.1f;
			}
			// The bottom margin is a fraction of the screen width. In landscape, a 1280-wide
			// screen gives 0.1 × 1280 = 128 px, and in portrait, a 720-wide screen gives 0.2 × 720
			// = 144 px.
			int margin = (int)((Screen.width) * baseRate);
			m_WebView.SetMargins(0, 0, 0, margin);
		}

        Native.enableAds(false);

        // オープン処理
        base.Open();
    }


	private void OnEvent(string message)
	{
		var url = message;
		if (url.Contains("http"))
		{
			Application.OpenURL(url);
		}
	}

    public override void Close() {
        //Webview破棄
		if(m_WebView != null )
			Destroy(m_WebView.gameObject);

        Native.enableAds(true);

        // クローズ処理
        base.Close();
    }

	//--------------------------------------------
	//! @brief	メッセージ再登録
	//--------------------------------------------
	public void SetCloseButtonEvent(GameObject target, string func_name)
	{
		// With no close button message assigned, the call does nothing.
		if ( m_CloseButtonMessage == null ) {
			return;
		}

		m_CloseButtonMessage.target			= target;
		m_CloseButtonMessage.functionName	= func_name;
	}
}
