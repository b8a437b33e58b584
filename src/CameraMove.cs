/*
 * Each LateUpdate follows the current character horizontally at a fixed offset and zooms according
 * to its recorded height. SetCharacterPositionY feeds that height, Shake starts a jitter that
 * decays every frame, and Reset restores the minimum zoom. Nothing moves until a character with a
 * cached transform exists.
 */
using System;
using UnityEngine;

public class CameraMove : Singleton<CameraMove> {
	public tk2dCamera MainCamera;

	public Vector2 Distance;
	public float MaxYPosition;
	public float MinYPosition;
    public float ZoomMin;
    public float ZoomMax;

    private Transform m_CachedTrans;

    // Use this for initialization
    void Start () {
        m_CachedTrans = transform;
    }

	public void Reset() {
		MainCamera.ZoomFactor = ZoomMin;
	}
	
	// Update is called once per frame
	void LateUpdate () {
        if (App.GameControl.CurrentCharacter == null) { return; }
        if (App.GameControl.CurrentCharacter.CacheTrans == null) { return; }

		if(shake_intensity > 0) {
			m_CachedTrans.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
			m_CachedTrans.rotation = new Quaternion(
				originRotation.x + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * 0.0f,
				originRotation.y + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * 0.0f,
				originRotation.z + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * 0.1f,
				originRotation.w + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * 0.0f);
			// Intensity drops by 0.002 per frame, so a shake starting at 0.1 lasts about 50
			// frames; only the z rotation jitters because the other factors are zero.
			shake_intensity -= shake_decay;
		} else {
			m_CachedTrans.rotation = Quaternion.identity;
		}

		// Zoom
		float level = Mathf.Clamp(m_CharacterPositionY, MinYPosition, MaxYPosition);
        // This is a linear map: a height at MinYPosition gives ZoomMin and a height at
        // MaxYPosition gives ZoomMax, so halfway between gives the midpoint zoom.
        MainCamera.ZoomFactor = ZoomMin + (ZoomMax - ZoomMin) * ((level - MinYPosition) / (MaxYPosition - MinYPosition));

        // CameraMove
		float x = App.GameControl.CurrentCharacter.CacheTrans.position.x + Distance.x;
		// At ZoomMin y is zero; doubling the zoom factor moves y to minus half of CameraYPostion.
		float y = CameraYPostion * -1.0f + CameraYPostion * ZoomMin / MainCamera.ZoomFactor;
        m_CachedTrans.position = new Vector3(x, y, -10);
    }

	float shake_decay;
	float shake_intensity;
	Vector3 originPosition;
	Quaternion originRotation;
	public void Shake()
	{
		originPosition = m_CachedTrans.position;
		originRotation = m_CachedTrans.rotation;
		shake_intensity = 0.1f;
		shake_decay = 0.002f;
	}

	public float CameraYPostion;
	private float m_CharacterPositionY;
	public void SetCharacterPositionY(float positionY) {
		m_CharacterPositionY = positionY;
	}

	public Vector3 GetRelativePosition(Transform trans) {
		return trans.position - m_CachedTrans.position;
	}
}
