/*
 * Fetches a list of ads from the server once and shows them in the pause menu one at a time, each
 * with an image and a title. Start caches the child widgets, hides them and the panel, then runs
 * requestJSON. requestJSON fills AdList from the response and downloads the first icon.
 * requestImage shows a downloaded icon only while its index still equals m_Index. OnPushNext and
 * OnPushPrev move m_Index with wraparound, and tapping the ad opens the selected entry's URL and
 * records a page view.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;


/// <summary>
/// Pause-menu ad strip. It fetches the ad list, shows one ad at a time, and keeps the panel hidden
/// until the server returns a non-empty "ads" array.
/// </summary>
public class UIPauseAds : MonoBehaviour {
    private static readonly string ICON_PREFIX = "AdsIcon_";
	public class AdModel {
		public string title;
		public string icon;
		public string url;
	}
	public List<AdModel> AdList = new List<AdModel>();

	private string m_url;
    private bool m_requested = false;
	int m_Index=0;

	Transform m_SpriteBg;
	UITexture m_AdTexture;
	TextMesh m_Text;
	UIPanel m_Panel;

	void Start() {
		if( m_requested == true) {
			return;
		}
		m_SpriteBg = transform.FindChild("Sprite (BackGround)");
		m_AdTexture = transform.FindChild("AdSprite").GetComponent<UITexture>();
		m_Text = transform.FindChild("Text").GetComponent<TextMesh>();
		m_AdTexture.gameObject.SetActive(false);
		m_Text.gameObject.SetActive(false);
		m_Panel = GetComponent<UIPanel>();
		// The panel stays hidden until a non-empty "ads" array arrives. It is hidden again whenever
		// the request reports an error.
		m_Panel.enabled = false;
        StartCoroutine(requestJSON());
	}

	private IEnumerator requestJSON()
    {
        // The query asks for interstitial ads in the landscape window for this bundle identifier
        // and market.
        m_url = Property.ApiUrl + "ads/recommendations?app=" + Property.BundleIdentifier + "&window=landscape&market=" + GameControllerBase.MarketName() + "&type=interstitial";
		WWW www = new WWW(m_url);
        yield return www;
        // An empty body skips parsing. A body that parses to something other than an object with a
        // non-empty "ads" list also leaves the panel hidden.
        if (string.IsNullOrEmpty(www.text) == false)
        {
			m_requested = true;
            IDictionary jsonData = Json.Deserialize(www.text) as IDictionary;
            if (jsonData != null && jsonData["ads"] != null && ((IList)jsonData["ads"]).Count > 0)

            {
                m_Panel.enabled = true;

                int index = 0;
                IList ads = (IList)jsonData["ads"];
                foreach (IDictionary ad in ads)
                {
					AdModel model = new AdModel();
					model.icon = (string)ad["icon"];
					model.url = (string)ad["url"];
					model.title   = (string)ad["title"];
				    AdList.Add(model);
                    // Only the first icon is downloaded during parsing, and it matches the initial
                    // m_Index of 0. Other icons are fetched when the player steps to them.
                    if(index == 0) {
						StartCoroutine(requestImage(0));
                    }
                    index ++;
                }
            }
        }
        if (string.IsNullOrEmpty(www.error) == false)
        {
			m_Panel.enabled = false;
        }
        www.Dispose();
    }

	private IEnumerator requestImage(int index)
    {
        WWW www = new WWW(AdList[index].icon);
        yield return www;
        Texture2D newTex = www.texture;
        // A download for an ad the player has stepped away from shows nothing.
        if (newTex != null && index == m_Index)
        {
            // A texture of exactly 8 by 8 pixels is dropped, and the current display is left
            // unchanged.
            if (newTex.width == 8 && newTex.height == 8)
            {
                www.Dispose();
                yield break;
            }
			m_AdTexture.gameObject.SetActive(true);
			m_Text.gameObject.SetActive(true);
			m_AdTexture.mainTexture = newTex;
			// The widget is scaled to half the texture's pixel size. For example, a 256x128 icon
			// gives a scale of 128x64.
			m_AdTexture.transform.localScale = new Vector3( newTex.width * 0.5f, newTex.height * 0.5f, 1f);
			m_Text.text = AdList[index].title;
        }
        www.Dispose();
    }


	/// <summary>
	/// index is a step, not a position. With 3 ads, a step of +1 from 2 gives 3, which wraps to 0,
	/// and a step of -1 from 0 gives -1, which wraps to 2.
	/// </summary>
	public void OnAddButtonIndex( int index) {
		m_Index += index;
		if( m_Index < 0)  {
			m_Index = AdList.Count - 1;
		} else if( m_Index >= AdList.Count) {
			m_Index = 0;
		}
		// Each step starts a new download. A slower earlier download that finishes later fails the
		// index check in requestImage and shows nothing.
		StartCoroutine(requestImage(m_Index));
	}

	public void OnPushNext() {
		OnAddButtonIndex(1);
	}

	public void OnPushPrev() {
		OnAddButtonIndex(-1);
	}	
	
	/// <summary>
	/// Acts on the ad currently selected by m_Index. The page view path is "/pause_ad/" followed by
	/// that ad's title.
	/// </summary>
	public void OnAdButtonPressed(GameObject Icon) {
		Application.OpenURL(AdList[m_Index].url);
		Native.TrackPageView("/pause_ad/" + AdList[m_Index].title );
	}	
}
