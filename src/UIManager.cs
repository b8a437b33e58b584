/*
 * Acts as the scene's UI hub. On start it requests the interstitial mode from the server and
 * deactivates itself unless its object name matches the current orientation. It then loads the
 * localized message tables and caches panel controllers found under fixed child paths. Start waits
 * for the request coroutine to raise the shared completion flag, then picks the first application
 * state (menu or fortune screen) and sets how the UI camera clears. Other code reaches the cached
 * panels through read-only properties and calls the fade, share, message and result-building
 * helpers. The interstitial fields are static, so every instance shares them.
 */
using UnityEngine;
using NGUIForv2;
using System;
using System.Collections.Generic;
using System.Collections;

// UIを管理するクラス.
// シーン上に配置しておきます.
public class UIManager : MonoBehaviour
{
	/// <summary>
	/// Interstitial mode reported by the server. getInterstitial maps the status strings "ALWAYS"
	/// and "DAY" to those members and any other value to DISABLE.
	/// </summary>
	public enum INTERSTITIAL_STATE
	{
		DISABLE,
		ALWAYS,
		DAY,
		NUM,
	}

    /// <summary>
    /// Assigned only after a response with no error, so offline or after a failed request it keeps
    /// its earlier value, which starts as DISABLE.
    /// </summary>
    public static INTERSTITIAL_STATE InterstitialState = INTERSTITIAL_STATE.DISABLE;
    /// <summary>
    /// Raw status string from the last response. It becomes null when the response has no status
    /// field.
    /// </summary>
    public static string InterstitialStateName = "DISABLE";
    /// <summary>
    /// Raised by getInterstitial on both of its exit paths. Start polls it once per frame and
    /// chooses no state until it is true.
    /// </summary>
    public static bool InterstitialStateComp = false;
    /// <summary>
    /// JSON parsed from the body of the interstitial response.
    /// </summary>
    private JSONObject m_SendResponse;

	/// <summary>
	/// Null until Start loads them. The message getters return null meanwhile, and also when the
	/// resource is missing.
	/// </summary>
	private MessageData m_CommonMessageData = null;// 共通メッセージデータ.
	private MessageData m_GameMessageData = null;// ゲームメッセージデータ.

	/// <summary>
	/// FadeIn and FadeOut play clips of those names on this object's Animation. CheckFadeOut reads
	/// its UIFilledSprite, DispFade sets its AnimatedAlpha, and its optional BoxCollider is
	/// switched along with each fade.
	/// </summary>
	[SerializeField]
	private GameObject m_FadeUI;// フェードUI.

	/// <summary>
	/// Looked up once in Start. A controller stays null when its child path or component is
	/// missing, so the matching property can return null.
	/// </summary>
	private UIMenu m_MenuUI;// メニューUIインスタンス.
	private UIRanking m_RankingUI;// ランキングUIインスタンス.
	private UIHowTo m_HowToUI;// 遊び方UIインスタンス.
	private UITutorial m_Tutorial;//チュートリアルUI
	private UIAlertName m_NameAlert;// ユーザー名入力UIインスタンス.
	private UIPauseMenu m_PauseMenu;// ポーズメニューUIインスタンス.
	private UIResult m_Result;// リザルトUIインスタンス.
	private UIFortuneTelling m_FortuneTelling;// 占いUIインスタンス
	private UIRecommendApp m_RecommendApp;//おすすめアプリ
	private UIGooglePlus m_GooglePlus;
	private UIRobby m_Robby;
	private UIDialog m_Dialog;
    private UISNS m_SNSMenu;
	private UIPrivacyPolicy m_PrivacyPolicy;//プライバシーポリシー
	private UISound m_SoundController;


	/// <summary>
	/// One clear-result prefab per orientation. CreateResult instantiates the one matching
	/// LandscapeMode under Anchor Center.
	/// </summary>
	[SerializeField]
	private GameObject m_ResultClearUI_Prefab_Portrait;// リザルトクリア
	[SerializeField]
	private GameObject m_ResultClearUI_Prefab_Landscape;// リザルトクリア

	/// <summary>
	/// Game-over prefabs used by CreateOver.
	/// </summary>
	[SerializeField]
	private GameObject m_GameOverUI_Prefab_Portrait;// リザルト失敗
	[SerializeField]
	private GameObject m_GameOverUI_Prefab_Landscape;// リザルト失敗

	/// <summary>
	/// Filled in lazily by the UICamera property from a child named Camera when left empty in the
	/// Inspector.
	/// </summary>
	[SerializeField]
	private GameObject m_UICamera;//UICamera

	/// <summary>
	/// The request URL uses lowercase window=portrait or window=landscape. The name check below
	/// uses a separate string with a leading space and a capital letter, because it is matched
	/// against object names and appended to panel paths.
	/// </summary>
	private IEnumerator Start()
	{
		string display_mode = "portrait";
		if( App.GameControl.LandscapeMode ){
			display_mode = "landscape";
		}
        //インタースティシャルの取得開始
        StartCoroutine(getInterstitial(Property.ApiUrl + "ads/intchk?app=" + Property.BundleIdentifier+ "&window=" + display_mode+ "&market="+GameControllerBase.MarketName()));

		string diplay_mode = " Portrait";
		if( App.GameControl.LandscapeMode ){
			diplay_mode = " Landscape";
		}

		// An object whose name lacks the orientation suffix is deactivated and its Start ends
		// here, so no messages or panels are set up on it.
		if( this.gameObject.name.Contains( diplay_mode ) == false ){
			NGUITools.SetActive( this.gameObject, false );
			yield break;
		}

		//広告タグを挿入（テスト時には文字入り広告を配置する）
		if (Property.release == false) {
			if (App.GameControl.AddisUp == false){
				Transform anchor_bottom = this.transform.FindChild("Anchor Bottom");
				
				if (anchor_bottom != null){
					GameObject test_add = NGUITools.AddChild(anchor_bottom.gameObject, (GameObject)Resources.Load("Prefabs/UI/TestAdd"));
					test_add.transform.localPosition = new Vector3(0.0f,40.0f,0.0f);
				}
			}else{
				Transform anchor_top = this.transform.FindChild("Anchor Top");
				
				if (anchor_top != null){
					GameObject test_add = NGUITools.AddChild(anchor_top.gameObject, (GameObject)Resources.Load("Prefabs/UI/TestAdd"));
					test_add.transform.localPosition = new Vector3(0.0f,-40.0f,0.0f);
				}
			}
		}

	    // メッセージデータのロード.
		m_CommonMessageData = LoadMessageData("Message/Common");
		m_GameMessageData = LoadMessageData("Message/Game");

		// Paths ending in diplay_mode pick the panel variant for the current orientation; the
		// other panels are shared by both orientations.
		m_NameAlert = GetUIController<UIAlertName>("Anchor Center/Panel AlertName" + diplay_mode );
		m_PauseMenu = GetUIController<UIPauseMenu>("Anchor Center/Panel Pause Menu" + diplay_mode );
		m_Result = GetUIController<UIResult>("Anchor Center/Panel Result");
		m_FortuneTelling = GetUIController<UIFortuneTelling>("Anchor Center/Panel FortuneTelling" + diplay_mode );
		m_RecommendApp = GetUIController<UIRecommendApp>("Anchor Center/Panel RecommendApp");
		m_GooglePlus = GetUIController<UIGooglePlus>("Anchor Center/Panel GooglePlus");
		m_PrivacyPolicy = GetUIController<UIPrivacyPolicy>("Anchor Center/Panel PrivacyPolicy");
		m_Robby = GetUIController<UIRobby>("Anchor Center/Panel Robby");
		m_Dialog = GetUIController<UIDialog>("Anchor Center/Panel Dialog");
		m_MenuUI = GetUIController<UIMenu>("Anchor Center/Panel Title" + diplay_mode );
		// FindChild accepts slash-separated paths, so these reach panels nested inside the title
		// panel's PanelGroup.
		m_RankingUI = GetUIController<UIRanking>("Anchor Center/Panel Title" + diplay_mode + "/PanelGroup/Panel Ranking" );
		m_SNSMenu = GetUIController<UISNS>("Anchor Center/Panel Title" + diplay_mode + "/PanelGroup/Panel SNS" );
		m_SoundController = GetUIController<UISound>("Anchor Center/Panel Title" + diplay_mode + "/PanelGroup/Panel Sound" );
		m_HowToUI = GetUIController<UIHowTo>("Anchor Center/Panel Title" + diplay_mode + "/PanelGroup/Panel HowTo" );
		m_Tutorial = GetUIController<UITutorial>("Anchor Center/Panel Tutorial" + diplay_mode );

        //インタースティシャルの取得終了を待つ
        while (!InterstitialStateComp) {
            yield return null;
        }
		// Goes to the menu when offline, when CheckOpenFortuneTelling returns false, or when the
		// mode is DISABLE. The || operators short-circuit, so the check, which saves today's date,
		// runs whenever the device is online, even in DISABLE mode. Example: mode DAY, last play
		// yesterday, online gives true, so the state becomes FORTUNETELLING and the camera clears
		// to its color. Mode ALWAYS passes force and opens the fortune screen on every online
		// start.
		if( Native.IsConnectedNetwork() == false || CheckOpenFortuneTelling( (InterstitialState == INTERSTITIAL_STATE.ALWAYS) ) == false || InterstitialState == INTERSTITIAL_STATE.DISABLE ){
			App.State.Change( ApplicationManager.STATE.MENU );
			SetUICameraFortuneEnd( true );

		}else{
			App.State.Change( ApplicationManager.STATE.FORTUNETELLING );
			SetUICameraFortuneEnd( false );
		}
	}

	/// <summary>
	/// true makes the UI camera clear only depth, so it draws over what other cameras rendered;
	/// false clears to the camera's background color, covering everything behind the fortune
	/// screen.
	/// </summary>
	public void SetUICameraFortuneEnd( bool iState ){
		if( iState ){
			UICamera.camera.clearFlags = CameraClearFlags.Depth;
		}else{
			UICamera.camera.clearFlags = CameraClearFlags.Color;

		}
	}

	// 占い実行判定
	private bool CheckOpenFortuneTelling(bool force)
	{
		// Compares only the year, month and day of local time with the stored last play date, so
		// any two times on one calendar day count as one visit; last play at 23:59 and now 00:01
		// the next day gives true. Both branches store the current time and save, so a second call
		// on the same day returns false unless force is set.
		DateTime current = System.DateTime.Now;

		if( force || current.Year  != SaveData.SystemSaveData.OldPlayDate.Year || 
		    current.Month != SaveData.SystemSaveData.OldPlayDate.Month ||
		    current.Day   != SaveData.SystemSaveData.OldPlayDate.Day ){

			SaveData.SystemSaveData.OldPlayDate = current;
			SaveData.Save();

			return true;
		}else{
			SaveData.SystemSaveData.OldPlayDate = current;
			SaveData.Save();

			return false;
		}
	}

	// UIコントローラーを取得する.
	private T GetUIController<T>(string name) where T : UIController
	{
		// The name is a path relative to this object. A missing path returns null, and
		// GetComponent also yields null when the object has no T, so callers can receive null
		// either way.
		Transform obj = this.transform.FindChild(name);
		if(obj == null)
		{ return null; }

		return obj.gameObject.GetComponent<T>();
	}

	// メッセージデータのロード.
	private MessageData LoadMessageData(string path)
	{
		//  ロードパスを設定.
		string language = "_en";
		// Any language other than the three listed keeps the _en suffix. For Japanese,
		// "Message/Common" becomes "Message/Common_ja.msg".
		switch( ApplicationManager.CurrentLanguage )
		{
		case MessageData.LANGUAGE.JAPAN:
			language = "_ja";
			break;
		case MessageData.LANGUAGE.CHINESE:
			language = "_ch";
			break;
		case MessageData.LANGUAGE.KOREAN:
			language = "_kr";
			break;
		}
		// Resources.Load returns null when nothing of type MessageData is found at that path;
		// GetCommonMessage and GetGameMessage then return null.
		return ((MessageData)Resources.Load( path + language + ".msg", typeof(MessageData) ));
	}

	//=========================================.
	// Twitterでシェア.
	//=========================================.
	public void PostTwitter(string message, Action action=null )
	{
		// The message is percent-encoded before going into the query, so a space becomes %20 and
		// an ampersand %26 instead of ending the parameter.
		string text = "https://twitter.com/intent/tweet?text={0}";
		string url = string.Format( text, Uri.EscapeDataString( message ) );
		Application.OpenURL( url );
	}
	//=========================================.
	// LINEでシェア.
	//=========================================.
	public void PostLine(string message, Action action=null )
	{
		// The share link is opened only when this package is installed; otherwise the call does
		// nothing and reports nothing back.
		string line = "jp.naver.line.android";
		
		if(Native.checkInstallPackage(line)){
			string text = "line://msg/text/{0}";
			string url = string.Format( text, Uri.EscapeDataString( message ) );
			Native.OpenURL(url);
		}
	}
	
	//=========================================.
	// Google + でシェア.
	//=========================================.
	public void PostGooglePlus(string message)
	{
		// The text is handed to the native layer as is, with no encoding.
		Native.postGooglePlus( message );
	}

	//=========================================.
	// WhatsApp.
	//=========================================.
	public void PostWhatsApp(string message, Action action=null )
	{
		// Unlike the other share helpers, the message itself is passed as the URL, unencoded, and
		// only when the package is installed.
		string whatsapp = "com.whatsapp";
		if(Native.checkInstallPackage(whatsapp)){
			string url = message;
			Native.OpenWhatsAppURL(url);
		}
	}

	// 共通メッセージを取得する.
	public string GetCommonMessage(Message.Common_msg id)
	{
		// The id's numeric value is the index passed to GetString.
		if (m_CommonMessageData==null) return null;
		return m_CommonMessageData.GetString((int)id);
	}

	// ゲームメッセージを取得する.
	public string GetGameMessage(Message.Game_msg id)
	{
		// Same lookup as GetCommonMessage, on the game message table.
		if (m_GameMessageData==null) return null;
		return m_GameMessageData.GetString((int)id);
	}


	//=========================================.
	// 返り値   : フェードアウトしていればtrue.
	// 概  要   : フェードアウトしているか判定.
	//=========================================.
	public bool CheckFadeOut()
	{
		// Returns false rather than failing when the fade object or its sprite is missing. Only an
		// alpha of exactly 1 counts as faded out, so a fade still in progress reads as false.
		if( m_FadeUI == null ){ return false; }
		UIFilledSprite uiFilledSprite = m_FadeUI.GetComponent<UIFilledSprite>();
		if( uiFilledSprite == null ){ return false; }

		// フェードアウト判定.
		return uiFilledSprite.alpha == 1f;
	}

	//=========================================.
	// 返り値   : なし.
	// 第１引数 : コールバック関数.
	// 第２引数 : アニメスピード.
	// 概  要   : フェードアウト.
	//=========================================.
	public void FadeOut(Action callback = null, float speed = 1.0f )
	{
		// The clip runs in a coroutine, so this returns at once and callback fires only after the
		// clip stops. speed scales playback; 2.0 halves the duration.
		StartCoroutine( AnimationPlay(m_FadeUI, "FadeOut", callback, speed ) );

		// The collider is enabled as the fade starts, not when it ends, so the fade object takes
		// touches while the screen darkens.
		var collider = m_FadeUI.GetComponent<BoxCollider>();
		if(collider != null){
			collider.enabled = true;
		}
	}

	//=========================================.
	// 返り値   : なし.
	// 第１引数 : コールバック関数.
	// 第２引数 : アニメスピード.
	// 概  要   : フェードイン.
	//=========================================.
	public void FadeIn(Action callback = null, float speed = 1.0f )
	{
		// Mirror of FadeOut: the collider is switched off at the start of fade-in, so the UI
		// beneath can be touched before the clip finishes.
		StartCoroutine( AnimationPlay(m_FadeUI, "FadeIn", callback, speed ) );

		var collider = m_FadeUI.GetComponent<BoxCollider>();
		if(collider != null){
			collider.enabled = false;
		}
	}

	//=========================================.
	// 返り値   : なし.
	// 第１引数 : アルファ値.
	// 概  要   : フェード（FadeIn/FadeOutに比べ、マスクが重たい）.
	//=========================================.
	public void DispFade(float alpha)
	{
		// Sets the alpha directly instead of playing a clip, so it takes effect at once and fires
		// no callback.
		if( m_FadeUI == null ){ return; }

		var script = m_FadeUI.GetComponent<AnimatedAlpha>();
		if(script == null ){ return; }

		var collider = m_FadeUI.GetComponent<BoxCollider>();
		if(collider != null){
			// Any alpha of at least float.Epsilon enables the collider: 0.7 turns it on, 0 turns
			// it off.
			collider.enabled = (alpha>=float.Epsilon);
		}
		script.alpha = alpha;

	}

	//=========================================.
	// 返り値   : なし.
	// 第１引数 : UIオブジェクト.
	// 第２引数 : アニメーション名.
	// 第３引数 : コールバック関数.
	// 第４引数 : アニメスピード.
	// 概  要   : アニメーション再生コールバック.
	//=========================================.
	private IEnumerator AnimationPlay( GameObject ui_object, string animation_name, Action callback=null, float speed = 1.0f  )
	{
		// When ui_object is null, the callback still runs on the coroutine's first step, so
		// callers carry on as if the clip had ended.
		if( ui_object != null )
		{
			ui_object.animation.Play(animation_name);
			// Speed is set on the clip's state after Play. isPlaying is polled once per frame, so
			// the callback fires on the first frame after the clip stops.
			ui_object.animation[animation_name].speed = speed;
			// アニメ終了待ち.
			while(true)
			{
				if(ui_object.animation.isPlaying == false ){ break; }
				yield return null;
			}
		}

		// コールバック呼び出し.
		if( callback != null ){ callback(); }
	}

	//=========================================.
	// 返り値   : なし.
	// 第１引数 : UIオブジェクト.
	// 第２引数 : アニメーション名.
	// 第３引数 : コールバック対象.
	// 第４引数 : メソッド名.
	// 概  要   : アニメーション再生コールバック.
	//=========================================.
	private IEnumerator AnimationPlay( GameObject ui_object, string animation_name, GameObject callback_target, string method  )
	{
		// Same flow as the other overload, but it keeps the clip's own speed and notifies through
		// SendMessage, which calls the named method on every script of callback_target.
		if( ui_object != null )
		{
			ui_object.animation.Play(animation_name);
			// アニメ終了待ち.
			while(true)
			{
				if(ui_object.animation.isPlaying == false ){ break; }
				yield return null;
			}
		}
		
		// コールバック呼び出し.
		if( callback_target != null ){ callback_target.SendMessage(method); }
	}

	// リザルトを作成する.
	public UIResultClear CreateResult(string score, int rank, bool isHighScore=false)
	{
		// Returns null when Anchor Center, the instance or its UIResultClear is missing. Unlike
		// the string-rank overload, it neither activates the instance nor moves it to z = 3,
		// keeping the prefab's own state and position.
		Transform trans = this.transform.FindChild("Anchor Center");
		if( trans == null ){ return null; }

		GameObject obj;

		if(App.GameControl.LandscapeMode ){
			obj = NGUITools.AddChild(trans.gameObject, m_ResultClearUI_Prefab_Landscape );
		}else{
			obj = NGUITools.AddChild(trans.gameObject, m_ResultClearUI_Prefab_Portrait );
		}

		if( obj == null ){ return null; }
		UIResultClear uiresult = obj.GetComponent<UIResultClear>();
		if( uiresult == null ){ return null;}
		uiresult.SetScoreAndRank(score, rank, isHighScore);

		return uiresult;
	}

	// リザルトを作成する.
	
	public UIResultClear CreateResult(string score, string rank, bool isHighScore=false)
	{
		// The instance becomes a child of Anchor Center, is activated explicitly, and has its
		// local z set to 3 while x and y are kept.
		Transform trans = this.transform.FindChild("Anchor Center");
		if( trans == null ){ return null; }

		GameObject obj;

		if(App.GameControl.LandscapeMode ){
			obj = NGUITools.AddChild(trans.gameObject, m_ResultClearUI_Prefab_Landscape );
		}else{
			obj = NGUITools.AddChild(trans.gameObject, m_ResultClearUI_Prefab_Portrait );
		}
		NGUITools.SetActive(obj, true);

		Vector3 put_center = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3(put_center.x, put_center.y, 3.0f);	// カメラより手前に配置

		UIResultClear uiresult = obj.GetComponent<UIResultClear>();
		if( uiresult == null ){ return null;}
		uiresult.SetScoreAndRank(score, rank, isHighScore);
		
		return uiresult;
	}
	
	/// <summary>
	/// Builds a game-over panel whose score and rank are both empty strings. It is placed like the
	/// string-rank CreateResult, under Anchor Center at local z = 3, but is not explicitly
	/// activated.
	/// </summary>
	public UIResultClear CreateOver( )
	{
		Transform trans = this.transform.FindChild("Anchor Center");
		if( trans == null ){ return null; }
		
		GameObject obj;
		
		if(App.GameControl.LandscapeMode ){
			obj = NGUITools.AddChild(trans.gameObject, m_GameOverUI_Prefab_Portrait );
		}else{
			obj = NGUITools.AddChild(trans.gameObject, m_GameOverUI_Prefab_Portrait );
		}

		Vector3 put_center = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3(put_center.x, put_center.y, 3.0f);	// カメラより手前に配置

		UIResultClear uiresult = obj.GetComponent<UIResultClear>();
		if( uiresult == null ){ return null;}
		uiresult.SetScoreAndRank(string.Empty,  string.Empty);
		
		return uiresult;
	}

	// リザルトを作成する.
	
	public UIResultClear CreateOver(string score, string rank, bool isHighScore=false)
	{
		// Same placement as the parameterless CreateOver, filled with the given score, rank and
		// high-score flag.
		Transform trans = this.transform.FindChild("Anchor Center");
		if( trans == null ){ return null; }
		
		GameObject obj;
		
		if(App.GameControl.LandscapeMode ){
			obj = NGUITools.AddChild(trans.gameObject, m_GameOverUI_Prefab_Portrait );
		}else{
			obj = NGUITools.AddChild(trans.gameObject, m_GameOverUI_Prefab_Portrait );
		}
		Vector3 put_center = obj.transform.localPosition;
		obj.transform.localPosition = new Vector3(put_center.x, put_center.y, 3.0f);	// カメラより手前に配置
		UIResultClear uiresult = obj.GetComponent<UIResultClear>();
		if( uiresult == null ){ return null;}
		uiresult.SetScoreAndRank(score, rank, isHighScore);
		
		return uiresult;
	}


	public string GetCommonMessage(string key)
	{
		// Enum.Parse is case-sensitive here and throws ArgumentException for a key that names no
		// Common_msg member. The parsed value then goes through the enum overload via App.UI.
		Message.Common_msg common_msg = (Message.Common_msg)Enum.Parse(typeof(Message.Common_msg), key);

		return App.UI.GetCommonMessage( common_msg );
	}
	//=========================================.
	// プロパティ.
	//=========================================.

	// UIメニューコントローラーを返す.
	public UIMenu Menu{ get{ return m_MenuUI; } }	
	
	// UIランキングメニューコントローラーを返す.
	public UIRanking Ranking{ get{ return m_RankingUI; } }

	// UI遊び方コントローラーを返す.
	public UIHowTo HowTo{ get{ return m_HowToUI; } }	

	//UITutorial
	public UITutorial Tutorial{ get{ return m_Tutorial; } }	

	// UIユーザー名入力コントローラーを返す.
	public UIAlertName NameAlert{ get{ return m_NameAlert; } }	

	// UIポーズメニューコントローラーを返す.
	public UIPauseMenu PauseMenu{ get{ return m_PauseMenu; } }	

	// UIリザルトコントローラーを返す.
	public UIResult Result{ get{ return m_Result; } }	

	// UI占いコントローラーを返す
	public UIFortuneTelling FortuneTelling{ get{ return m_FortuneTelling; } }

	// UI機能
	public UIRecommendApp RecommendApp{ get{ return m_RecommendApp; } }
	
	// Google + 
	public UIGooglePlus GooglePlus{ get{ return m_GooglePlus; } }
	
	// ロビー
	public UIRobby Robby{ get{ return m_Robby; } }

	//  Dialog
	public UIDialog Dialog{ get{ return m_Dialog; } }
	
	// UISNSメニューコントローラーを返す.
	public UISNS SNSMenu{ get{ return m_SNSMenu; } }
	
	//プライバシーポリシー
	public UIPrivacyPolicy PrivacyPolicy{ get{ return m_PrivacyPolicy; } }

	//サウンドコントラーラ
	public UISound SoundController{ get{ return m_SoundController; } }
	/// <summary>
	/// Searches for the child named Camera only while the field is null, and caches the result. If
	/// no such child exists, each access searches again and returns null.
	/// </summary>
	public GameObject UICamera
	{
		get { 
			if( m_UICamera == null ){
				Transform trans = this.transform.FindChild("Camera");
				if( trans != null ){ m_UICamera = trans.gameObject; }
			}
		return m_UICamera; }
	}

    public IEnumerator getInterstitial(string url) {
	    // Offline, the completion flag is set at once and the mode keeps its current value.
	    if( Native.IsConnectedNetwork() == false ){
		    InterstitialStateComp = true;
			yield break;
	    }
        WWW www = new WWW(url);
        yield return www;

        m_SendResponse = new JSONObject(www.text);

        if (string.IsNullOrEmpty(www.error) && m_SendResponse != null) {
            JSONObject status = m_SendResponse.GetField("status");
            InterstitialStateName = status != null ? status.str : null;
            // Matches are exact and case-sensitive: "always", a missing status (null) or any other
            // string gives DISABLE.
            if (InterstitialStateName == "ALWAYS") {
                InterstitialState = INTERSTITIAL_STATE.ALWAYS;
            } else if (InterstitialStateName == "DAY") {
                InterstitialState = INTERSTITIAL_STATE.DAY;
            } else {
                InterstitialState = INTERSTITIAL_STATE.DISABLE;
            }
        }

        // Raised whether the request succeeded or not, so Start's wait loop can end.
        InterstitialStateComp = true;
    }
}
