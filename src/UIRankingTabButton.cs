/*
 * Shows a tab in its on or off look. The label is always shown, and exactly one of the two button
 * objects is active.
 */
using UnityEngine;

public class UIRankingTabButton : MonoBehaviour
{

	[SerializeField]private GameObject m_Label;					
	[SerializeField]private GameObject m_OnButton;
	[SerializeField]private GameObject m_OffButton;
	
	public void SetActiveButton(bool active)
	{
		NGUITools.SetActive(m_Label, true);
		NGUITools.SetActive(m_OnButton, active);
		NGUITools.SetActive(m_OffButton, !active);			
	}
}
