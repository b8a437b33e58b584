/*
 * Shows recommended-app icons on the result screen. Start launches one request for the ad list.
 * The link and title of each entry go into parallel lists, and a separate coroutine fetches each
 * entry's icon and builds a button for it. A pressed button's name carries its index, which
 * OnButtonPressed uses to pick the link and title.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

public class UIResultAds : MonoBehaviour
{
	static readonly string ICON_PREFIX = "AdsIcon_";
	
	string m_url = null;

	/// <summary>
	/// Set once a non-empty reply arrives; Start returns early when it is already set.
	/// </summary>
	bool m_requested;
	
	List<string> m_urlList = new List<string>();
	List<string> m_titleList = new List<string>();
	
	// ads/recommendations
	[SerializeField] GameObject m_LinkButtonPrefab;
	[SerializeField] int m_ShowCount = 3;
	[SerializeField] Vector2 m_IconSize;
	
	Transform m_SpriteBg;
	
	Shader m_IconShader;
	
	// Use this for initialization
	void Start ()
	{
        if (m_requested){
            return;
        }
		
		m_SpriteBg = transform.FindChild("Sprite (BackGround)");
		
		m_IconShader = Shader.Find("Unlit/Transparent Colored");
		
		StartCoroutine(requestJSON());
	}

	private IEnumerator requestJSON()
	{
		m_url = Property.ApiUrl + "ads/recommendations?app=" + Property.BundleIdentifier + "&market=" +  GameControllerBase.MarketName();
		var www = new WWW(m_url); 
		yield return www; 
		if(!string.IsNullOrEmpty(www.text)){	
			m_requested = true;
			
			var jsonData = Json.Deserialize(www.text) as IDictionary;
				if(jsonData != null && jsonData["ads"] != null) {
					// Ads are taken in reply order and the loop stops after m_ShowCount entries.
					// With a count of 3, only the first three entries get list slots and icon
					// requests.
					int index = 0;
					IList ads = (IList)jsonData["ads"];
					foreach (IDictionary ad in ads) {
						
						m_urlList.Add((string)ad["url"]);
						m_titleList.Add((string)ad["title"]);
						
						StartCoroutine(requestImage((string)ad["icon"], (string)ad["title"], index, true));
						index++;
						if (m_ShowCount == index){
							break;
						}
					}
				}
		}
		// A failed request hides the whole object.
		if(!string.IsNullOrEmpty(www.error)){	
			gameObject.SetActive(false);
		}
		www.Dispose();
	}
	
	private IEnumerator requestImage(string iconurl, string title, int index, bool isNew)
	{
		var www = new WWW(iconurl); 
		yield return www;
		Texture2D tex = www.texture;
		if(tex != null){	
			// An 8 by 8 texture gets no button. Its list slots remain, so the other indices still
			// match their links.
			if(tex.width == 8 && tex.height == 8){ // white dotで返ってきた時用
				www.Dispose();
				yield break;
			}
			var button = Instantiate(m_LinkButtonPrefab) as GameObject;
			var trans = button.transform;
			trans.parent = gameObject.transform;
			trans.name = ICON_PREFIX + index;
			trans.localScale = m_IconSize;
			// Spreads icons evenly across the background width. With a width of 600 and three
			// icons, the positions are -150, 0 and 150.
			trans.localPosition = new Vector3(
				m_SpriteBg.localScale.x * -0.5f + (index + 1) * m_SpriteBg.localScale.x / (m_ShowCount + 1),
				0,-1);
			var material = new Material(m_IconShader);
			material.mainTexture = tex;	
			
			button.GetComponent<UITexture>().material = material;
			button.GetComponentInChildren<TextMesh>().text = title;
			
			var tweenScale = button.GetComponent<TweenScale>();
			tweenScale.duration = 1.0f;
			tweenScale.from = m_IconSize;
			// Makes the icon pulse between its set size and 5 percent larger over one second.
			tweenScale.to = m_IconSize * 1.05f;
			tweenScale.Play(true);
			
			var buttonMessage = button.GetComponent<UIButtonMessage>();
			if (buttonMessage != null)
			{
				// Clicks on the button are sent to this object.
				buttonMessage.target = gameObject;
				buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
				
			}
		}
		www.Dispose();
	}
	
	// UIButtonMessage
	public void OnButtonPressed(GameObject Icon)
	{
		// Recovers the index from the name, e.g. "AdsIcon_2" gives 2, which selects the third link
		// and title.
		int index = int.Parse(Icon.name.Replace(ICON_PREFIX, string.Empty));
		Application.OpenURL(m_urlList[index]);
		Native.TrackPageView("/result_ad/" + m_titleList[index]);
	}
}
