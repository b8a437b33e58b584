/*
 * Runs the title screen as a looping carousel: a fixed set of panels is repositioned as the view
 * index changes, so scrolling in either direction never runs out of panels. Drag releases and
 * arrow buttons set a target index; Update moves the panel that falls off one side to the other,
 * and while no touch is held it eases the panel group toward the target. Opening the screen adds a
 * banner web view, counts the visit and shows the install hint. The button handlers use
 * ButtonLock, the drag panel's scroll lock and a one-frame skip flag to keep overlays and the
 * carousel from both reacting to input.
 */
using UnityEngine;
using NGUIForv2;
using System;
using System.Collections;
// メニュー画面のUI制御.
public class UIMenu : UIController
{
	[SerializeField]
	private DraggablePanel m_DraggablePanel;
	[SerializeField]
	private float m_PanelWidth = 1280f;
	/// <summary>
	/// m_Panels needs at least this many entries, since Awake and the recycling code index up to
	/// m_MaxPanel - 1.
	/// </summary>
	[SerializeField]
	private int m_MaxPanel = 5;
	[SerializeField]
	private UISlicedSprite titleLogo;

	[SerializeField]
	private GameObject m_PanelGroup;
	[SerializeField]
	private Transform[] m_Panels;
	
	/// <summary>
	/// With the defaults (5 panels, width 1280), m_PanelOffset is 2 and m_PanelOffsetWidth is 2560,
	/// the distance from the centre panel to the outermost one.
	/// </summary>
	private float m_PanelOffsetWidth;
	private int m_PanelOffset;
	
	/// <summary>
	/// Index of the panel in view. It is unbounded and may go negative; the recycling code wraps it
	/// with %.
	/// </summary>
	private int m_NextWorldIndex;
	private int m_PrevWorldIndex;

	/// <summary>
	/// Fractions of panel width: a drag released between 1% and 50% of it (12.8 to 640 units at
	/// width 1280) snaps to the neighbouring panel.
	/// </summary>
	private float SWIPE_POS_MIN = 0.01f;
	private float SWIPE_POS_MAX = 0.5f;

	private WebViewObject m_WebView;		// 広告表示用WebView
	/// <summary>
	/// When set, the next Update returns at once, handling no Escape, drag or snapping, and clears
	/// the flag.
	/// </summary>
	private bool m_OneLock = false;


    private void Awake(){
		
        m_PanelOffset = Mathf.FloorToInt(m_MaxPanel/2);
        m_PanelOffsetWidth = m_PanelWidth*m_PanelOffset;
        m_DraggablePanel.OnRelease = OnRelease;

        SetInitialPosition();
    }
    private void SetInitialPosition(){
        for(int i=0;i<m_MaxPanel;i++){
            // Panel i moves by (i - offset) widths: with 5 panels at width 1280, panel 0 shifts by
            // -2560, panel 2 stays put and panel 4 shifts by +2560.
            m_Panels[i].localPosition += Vector3.right*m_PanelWidth*(i-m_PanelOffset);
        }
    }
    
    private void OnRelease(float moveDiff){
		// Positive moveDiff steps to the previous index and negative to the next, both relative to
		// m_PrevWorldIndex. A release of 300 units at width 1280 falls inside the window and gives
		// prev - 1; drags outside it keep the index Update rounded from the position.
		if( Mathf.Abs(moveDiff) < m_PanelWidth*SWIPE_POS_MAX && Mathf.Abs(moveDiff) > m_PanelWidth*SWIPE_POS_MIN){
			if( moveDiff > 0 ){
				m_NextWorldIndex = m_PrevWorldIndex - 1;
			}else{
				m_NextWorldIndex = m_PrevWorldIndex + 1;
			}
		}
    }
    
    private void Update()
    {
		if( m_OneLock ){
			m_OneLock = false;
			return;
		}
		if( App.UI.RecommendApp.gameObject.activeInHierarchy ){ return; }
		
		if( Input.GetKeyDown( KeyCode.Escape) ){
			Native.applicationQuit();
		}

        if(Input.GetMouseButton(0)){
            // While a touch is held, the index follows the group's position: x = -1900 at width
            // 1280 gives round(1.48) = 1.
            m_NextWorldIndex = Mathf.RoundToInt((m_PanelGroup.transform.localPosition.x/m_PanelWidth)*-1);
        }
		// Must run before prev is overwritten, since it compares prev with next to detect a change
		// and its direction.
		ForestallPanelUI();

		m_PrevWorldIndex = m_NextWorldIndex;



		if(!Input.GetMouseButton(0)){
			AdjustPanelUI();
		}
    }
    
    private void ForestallPanelUI(){
        if(m_PrevWorldIndex != m_NextWorldIndex){
        
            bool isSwipeToRight = false;
            if(m_PrevWorldIndex < m_NextWorldIndex){
                isSwipeToRight = true;
            }else{
                isSwipeToRight = false;
            }
			
			// セリフ広告Webview
			int count = m_NextWorldIndex % m_MaxPanel;
			if( m_WebView != null ){
				m_WebView.SetVisibility( count == 0 );
			}
			
			if(count < 0)
			{
				count += m_MaxPanel;
			}

            // Example going right from 0 to 1: count 1, centre panel 3 sits at +1280, and panel 0
            // moves from -2560 to 3840, two widths beyond the centre.
            int centerPanel = (count + m_PanelOffset)%m_MaxPanel;

            if(isSwipeToRight){
                int movePanel = (centerPanel + m_PanelOffset)%m_MaxPanel;
                m_Panels[movePanel].localPosition = m_Panels[centerPanel].localPosition + Vector3.right*m_PanelOffsetWidth;
            }else{
                // Going left from 0 to -1: count 4, centre panel 1 sits at -1280, and (1 - 2) % 5
                // = -1 becomes 4, so panel 4 is placed at -3840.
                int movePanel = (centerPanel - m_PanelOffset)%m_MaxPanel;
                if(movePanel<0){
                    movePanel += m_MaxPanel;
                }
                m_Panels[movePanel].localPosition = m_Panels[centerPanel].localPosition + Vector3.left*m_PanelOffsetWidth;
            }
      }
    }
    
    private void AdjustPanelUI(){
	
        Transform panelTransform = m_PanelGroup.transform;
        // The target x is -index × width, e.g. -1280 for index 1. t = deltaTime × 10 covers about
        // a sixth of the remaining gap per frame at 60 fps, and Vector3.Slerp clamps t at 1 on
        // long frames.
        panelTransform.localPosition = Vector3.Slerp( panelTransform.localPosition,
        new Vector3(m_NextWorldIndex*-1*m_PanelWidth,0f,0f), Time.deltaTime*10f );
		
    }



	//=========================================.
	// 右にスクロール.
	//=========================================.

	private void OnPushMoveRightPanel()
	{
		OnButtonPush( () => {
			m_NextWorldIndex = m_PrevWorldIndex + 1;
		} );

		// ButtonLock is set back to false right after the call, unlike the handlers that keep it
		// until a panel closes.
		ButtonLock = false;
	}

	//=========================================.
	// 左にスクロール.
	//=========================================.
	private void OnPushMoveLeftPanel()
	{
		OnButtonPush( () => {
			m_NextWorldIndex = m_PrevWorldIndex - 1;
			
		} );

		ButtonLock = false;
	}

	// ボタンの見た目を言語に合わせて更新する.
	private void ModifyUIByLanguage()
	{
		// 日本語以外は英語モードにする.
		if(ApplicationManager.CurrentLanguage != MessageData.LANGUAGE.JAPAN)
		{
			// タイトルの文章を描画.
			titleLogo.spriteName = "title_en";
			// Every language but Japanese switches to the title_en sprite and sizes it to 630 by
			// 111 through localScale; Japanese keeps what the scene set.
			titleLogo.transform.localScale = new Vector3(630.0f, 111.0f, 1.0f );
		}
	}
	
	public override void Open()
	{
		// ボタンの表示を状態に合わせて描画.
		ModifyUIByLanguage();
		// Any pending one-frame skip is cleared before opening. The title view counter is
		// incremented and saved on every open.
		m_OneLock = false;
		base.Open();
		
		// 間借りバナー
		CreateHeaderWebView();

		CustomSaveData.save_field.totalViewCountTitle++;
		CustomSaveData.Save();
	

		RewardManager.I.ShowInstallHint(()=>{});

	}


	// ヘッダー広告表示
	public void CreateHeaderWebView()
	{
		// No banner for the T_STORE market or when offline.
		if(GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.T_STORE){
			return;
		}

		if( Native.IsConnectedNetwork() == false ){
			return;
		}

		string display_mode = "portrait";
		if( App.GameControl.LandscapeMode ){
			display_mode = "landscape";
		}

		m_WebView = App.CreateWebView( Property.ApiUrl + "ads/create?app=" + Property.BundleIdentifier+ "&window="+ display_mode + "&market="+GameControllerBase.MarketName()+"&version=2", new System.Action<string>( OnEvent ), true );

		if( m_WebView != null ){
			// 余白を取る
			float height_rate = 0.1f;
			if( App.GameControl.LandscapeMode ){
				height_rate = 0.25f;
			}
			// Example: a portrait screen 1920 high gives 192. With AddisUp the top margin is 1728,
			// so the view keeps a 192-high strip at the bottom; otherwise the bottom margin is
			// 1728 and it keeps the top strip. Landscape uses a quarter of the height.
			int height = (int)(Screen.height * height_rate);

			if( App.GameControl.AddisUp ){
				m_WebView.SetMargins( 0, Screen.height - height, 0, 0);
			}else{
				m_WebView.SetMargins( 0, 0, 0, Screen.height - height);
			}
		}
	}

	// ヘッダー広告削除
	public void DestroyWebView()
	{
		// The field is not cleared; once Unity has destroyed the object, the == null checks on
		// this reference return true.
		if(m_WebView != null){
			Destroy( m_WebView.gameObject );
		}
	}

	// リンクをクリックされたら通るここ
	private void OnEvent( string message )
	{
		// Only messages containing http are opened in the external browser; other web view events
		// are ignored.
		if( message.Contains("http") == true ){
			Application.OpenURL( message );
		}
	}

	public override void Close()
	{
		DestroyWebView();
		base.Close ();
	}

	//=========================================.
	// ゲームスタート.
	//=========================================.
	private void OnPushGameStart()
	{
		OnButtonPush( () => {
			// The BGM is stopped with a 1 second fade when a menu BGM key is set. The state
			// switches to ROBBY only in the fade-out callback, after the clip has finished.
			string BGM = App.GameControl.MenuBGM_Key;
			if (string.IsNullOrEmpty(BGM)==false)
			{
				App.Sound.StopBGM( BGM, 1.0f, SoundManager.SOUND_KIND.BGM_00 );
			} 
			
			App.UI.FadeOut( () => {
				
				App.State.Change( ApplicationManager.STATE.ROBBY );
			}, 1.0f );
			
		} );		
	}

	private void OnPushHowTo()
	{
		OnButtonPush( () => {
			// Dims the menu with a 0.7 alpha overlay, whose collider is then enabled, and makes
			// this object the target for the help panel's close button.
			App.UI.DispFade( 0.7f );
			App.UI.HowTo.Open();
			App.UI.HowTo.SetCloseButtonCallbackTarget( gameObject );
		} );
	}

	//=========================================.
	// ランキング.
	//=========================================.
	private void OnPushRanking()
	{
		OnButtonPush( () => {
			
			App.UI.FadeOut( () => {
				App.State.Change( ApplicationManager.STATE.RANKING );
			}, 1.0f);
		} );
	}

	private void OnPushSNS()
	{
		// Not wrapped in OnButtonPush, unlike the other handlers; ResultMode is cleared before the
		// panel opens.
		App.UI.SNSMenu.ResultMode = false;
		App.UI.SNSMenu.Open();
	}

	private void OnPushCloseHowTo()
	{
		// Undoes OnPushHowTo: alpha 0 disables the overlay's collider, ButtonLock is released and
		// the next Update is skipped.
		App.UI.DispFade( 0f );
		App.UI.HowTo.Close();
		ButtonLock = false;
		m_OneLock = true; 
	}

	private void OnPushRecommend()
	{
		if(Native.IsConnectedNetwork()==false){
			Native.ShowMessage( App.UI.GetCommonMessage( Message.Common_msg.RANKING_NETWORK_ERROR_TITLE ),
			                   App.UI.GetCommonMessage( Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE ),
			                   App.UI.GetCommonMessage( Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION ) );
			return;
		}

		OnButtonPush( () => {
			// Dragging is locked while the action runs. The external-link markets release both
			// locks at once; the in-game panel path returns early and leaves them for
			// OnPushRecommendPanelOK, which also rebuilds the banner destroyed here.
			m_DraggablePanel.ScroolLock = true;
			if (GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.AU_ONE){
				Application.OpenURL( "http://ac.ebis.ne.jp/tr_set.php?argument=YOUR_TRACKING_ARGUMENT&ai=YOUR_TRACKING_AI" );
			}else if(GameControllerBase.GetMarketKind() == GameControllerBase.MARKET.T_STORE){
				Application.OpenURL( "http://m.neocyon.com/" );
			}else{
				DestroyWebView();
				App.UI.RecommendApp.Open();
				App.UI.RecommendApp.SetCloseButtonEvent( gameObject, "OnPushRecommendPanelOK");
				return;
			}
			// The store link opens outside the game; the title answers again.
			ButtonLock = false;
			m_DraggablePanel.ScroolLock = false;
		} );

	}

	private void OnPushRecommendPanelOK()
	{
		App.UI.RecommendApp.Close();
		CreateHeaderWebView();
		ButtonLock = false;
		m_OneLock = true;
		m_DraggablePanel.ScroolLock = false;
	}

	// Google Play 実績
	private void OnPushAchievement()
	{
		if( Property.release == false ){ return; }
		
		
		if(Native.IsConnectedNetwork()==false){
			Native.ShowMessage( App.UI.GetCommonMessage( Message.Common_msg.RANKING_NETWORK_ERROR_TITLE ),
			                   App.UI.GetCommonMessage( Message.Common_msg.RANKING_NETWORK_ERROR_MESSAGE ),
			                   App.UI.GetCommonMessage( Message.Common_msg.RANKING_USER_NAME_ERROR_BUTTONCAPTION ) );
			return;
		}
		
		
		// A missing preference reads as 0: the player gets a notice and achievements open 2
		// seconds later; otherwise they open at once.
		if( PlayerPrefs.GetInt( Property.SaveVersion() + "GP_LOGINED" , 0 ) == 0 ){
			Native.ShowMessage( App.UI.GetCommonMessage( Message.Common_msg.ACHIEVEMENT_TITLE ),
			                   App.UI.GetCommonMessage( Message.Common_msg.ACHIEVEMENT_MESSAGE ),
			                   App.UI.GetCommonMessage( Message.Common_msg.ACHIEVEMENT_BUTTONCAPTION ) );
			
			StartCoroutine( ShowAchievements( 2.0f ) );
			
		}else{
			StartCoroutine( ShowAchievements( 0.0f ) );
		}
	}

	public IEnumerator ShowAchievements(float iDelay = 0.0f)
	{
		yield return new WaitForSeconds(iDelay);
		
		// Does nothing when no service instance exists.
		if( GooglePlayGameService.GetInstance () != null ){
			GooglePlayGameService.GetInstance ().ShowAchievements ();
		}
	}	

}
