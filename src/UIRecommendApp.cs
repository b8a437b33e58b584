/*
 * Shows a web page of recommended apps while this controller is open. Open builds the page address
 * from the orientation, bundle identifier and market, sizes a margin, turns banner ads off and
 * warns when the network is down. Close destroys the web view and turns ads back on. Links the
 * page reports through OnEvent open in the system browser.
 */
using System;
using UnityEngine;

public class UIRecommendApp : UIController
{
	[SerializeField] private UIButtonMessage m_CloseButtonMessage;
	[SerializeField] private UILabel m_ButtonLabel;

	private WebViewObject m_WebView;

	private string display_name = "portrait";
	public override void Open()
	{
		string display_name = "portrait";
		if (App.GameControl.LandscapeMode)
		{
			display_name = "landscape";
		}
		m_WebView =  App.CreateWebView(Property.ApiUrl + "ads/pickuplist?app=" + Property.BundleIdentifier +"&window="+display_name +"&market="+GameControllerBase.MarketName(), OnEvent, true);
		if(m_WebView != null) {
			
			float rate = 0.2f;
			if(App.GameControl.LandscapeMode){
				rate= 0.1f;
			}
			// The margin scales with screen width and goes in the last argument. A 720-pixel-wide
			// portrait screen gives 144 pixels; landscape uses a tenth instead of a fifth.
			int topBottomMargin = (int)(Screen.width * rate);
			m_WebView.SetMargins(0, 0, 0, topBottomMargin);
		}

		// Paired with enableAds(true) in Close, so ads stay hidden only while this page is open.
		Native.enableAds(false);

		if (!Native.IsConnectedNetwork())
		{
			Native.ShowMessage(App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_TITLE),
				App.UI.GetCommonMessage(Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE),
				App.UI.GetCommonMessage(Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION));
		}

		ModifyUIByLanguage();
		base.Open();
	}

	private void ModifyUIByLanguage()
	{
		if(ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN){
			m_ButtonLabel.transform.localScale = new Vector3(25,25,1);
		}
	}

	private void OnEvent(string message)
	{
		// Any message that contains "http" is treated as a link and opened outside the app. Other
		// messages are ignored.
		if(message.Contains("http")){
			Application.OpenURL(message);
		}
	}

	public override void Close()
	{
		if(m_WebView != null) {
			Destroy(m_WebView.gameObject);
		}
		Native.enableAds(true);
		base.Close();
	}

	public void SetCloseButtonEvent(GameObject target, string func_name)
	{
		if(m_CloseButtonMessage == null){
			return;
		}
		m_CloseButtonMessage.target = target;
		m_CloseButtonMessage.functionName = func_name;
	}
}
