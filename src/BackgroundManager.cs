/*
 * Keeps one BackgroundController active at a time and forwards scroll steps to it. Reset activates
 * the controller named by the first level-set entry. SetIndex later swaps backgrounds behind a
 * full-screen fade: the mask tweens from transparent to black, the controllers switch while the
 * screen is hidden, then the mask tweens back and is deactivated.
 */
using UnityEngine;

public class BackgroundManager : Singleton<BackgroundManager> {
	public BackgroundController[] BackgroundControllers;

	private BackgroundController m_CurrentBackgroundController;

	public tk2dSlicedSprite Mask;
	public float fadeTime;

	private int m_CurrentIndex;

	public void Reset() {
		foreach(var ctrl in BackgroundControllers) {
			ctrl.gameObject.SetActive(false);
		}
		// Move dereferences the current controller, so Reset must run before the first Move call.
		var bindex = Generator.I.levelSetList.Param[0].BackgroundIndex;
		BackgroundControllers[bindex].gameObject.SetActive(true);
		m_CurrentBackgroundController = BackgroundControllers[bindex];
		m_CurrentIndex = bindex;
	}

	public void Start() {
	}

	public void Move(float delta) {
		m_CurrentBackgroundController.Move(delta);
	}

	public void SetIndex(int index)
	{
		// Asking for the current index returns early, so repeated calls start no fade.
		if(m_CurrentIndex != index) {
			m_CurrentIndex = index;
		} else {
			return;
		}

		Mask.gameObject.SetActive(true);
		Mask.color = Color.clear;
		iTween.ValueTo(Mask.gameObject, iTween.Hash(
			"from", new Color(0f, 0f, 0f, 0f),
			"to", new Color(0f, 0f, 0f, 1f),
			"time", fadeTime,
			"onupdate", new System.Action<Color>((Color c) => {
				Mask.color = c;
			}),
			"oncomplete", new System.Action<Color>((Color c) => {
				m_CurrentBackgroundController.gameObject.SetActive(false);
				m_CurrentBackgroundController = BackgroundControllers[index];
				m_CurrentBackgroundController.gameObject.SetActive(true);

				iTween.ValueTo(Mask.gameObject, iTween.Hash(
					"from", new Color(0f, 0f, 0f, 1f),
					"to", new Color(0f, 0f, 0f, 0f),
					"time", fadeTime,
					"onupdate", new System.Action<Color>((Color c2) => {
						Mask.color = c2;
					}),
					"oncomplete", new System.Action<Color>((Color c2) => {
						Mask.gameObject.SetActive(false);
					})
				));
			})
		));
	}
}
