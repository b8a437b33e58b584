/*
 * Dialog for entering a user name before ranking scores are sent. SetMode places it and picks a
 * button layout: one centred OK button with no background in the ranking panel, or OK and Cancel
 * over a background on the result screen. OK accepts only names that pass CheckInputName, saves
 * the name and then calls the action set through SetActionPushOKButton. Cancel closes the dialog
 * and calls its own action.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

public class UIRegisterRanking : UIController
{
	[Serializable]
	private class _Mode
	{
		public Vector3 position;
	}

	private Action m_PushOKButtonAction;
	private Action m_PushCancelButtonAction;

	[SerializeField] private UIInput m_UIInput;
	
	[SerializeField] private _Mode m_RankingPanelMode;
	[SerializeField] private _Mode m_ResultPanelMode;

	[SerializeField] private GameObject m_Background;
	[SerializeField] private GameObject m_ButtonCancel;
	[SerializeField] private GameObject m_ButtonOK;
	[SerializeField] private GameObject m_ButtonOKCenter;

	protected override void OnEnter()
	{
	}

	protected override void OnExit()
	{
	}

	public void SetMode(bool isRankingPanelMode)
	{
		if (isRankingPanelMode) {
			this.transform.localPosition = m_RankingPanelMode.position;
			m_Background.SetActive(false);
			m_ButtonOK.SetActive(false);
			m_ButtonCancel.SetActive(false);
			m_ButtonOKCenter.SetActive(true);
		}
		else {
			this.transform.localPosition = m_ResultPanelMode.position;
			m_Background.SetActive(true);
			m_ButtonOK.SetActive(true);
			m_ButtonCancel.SetActive(true);
			m_ButtonOKCenter.SetActive(false);
		}
	}

	/// <summary>
	/// 正規表現でユーザー名に使用できる文字を限定する
	/// </summary>
	/// <returns><c>true</c> if set UserName valid; otherwise, <c>false</c>.</returns>
	/// <param name="user_name">User name.</param>
	private bool CheckInputName(string user_name)
	{
		// The rules are checked in order: an empty name, any surrogate half, then any character
		// other than an ASCII letter or digit is refused. "Taro99" passes, while "Taro 99" and ""
		// fail.
		if (user_name.Length == 0) {
			return false;
		}

		for (int i = 0; i < user_name.Length; ++i)
		{
			if (char.IsSurrogate(user_name, i)) {
				return false;
			}
		}

		if (!Regex.Match(user_name,@"^[0-9A-Za-z]+$").Success)
		{
			return false;
		}

		return true;	// 作成可能なユーザーネーム
	}

	void OnPushOKButton()
	{
		this.OnButtonPush(() =>
	    {
			// Reads the label's displayed text, so what the user sees is what gets validated and
			// saved.
			string player_name = m_UIInput.label.text;
			// On a failed check the name alert opens, and nothing is saved or forwarded.
			if (!CheckInputName(player_name)) {
				App.UI.NameAlert.Open();
				return;
			}

			// The name is saved before the OK action runs, so that action can already read it from
			// SaveData.
			SaveData.SystemSaveData.UserName = player_name;
			SaveData.Save();
			
			if( m_PushOKButtonAction != null ){
				m_PushOKButtonAction();
			}
	    });
		this.ButtonLock = false;
	}

	void OnPushCancelButton()
	{
		this.OnButtonPush(() =>
        {
			// Closes before calling the cancel action, so that action runs with the dialog already
			// shut.
			this.Close();
			this.ButtonLock = false;
			if( m_PushCancelButtonAction != null ){
				m_PushCancelButtonAction();
			}
        });
	}

	public void SetActionPushOKButton(Action action)
	{
		m_PushOKButtonAction = action;
	}

	public void SetActionPushCancelButton(Action action)
	{
		m_PushCancelButtonAction = action;
	}
}
