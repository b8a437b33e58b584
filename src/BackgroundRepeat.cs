/*
 * Scrolls a row of tiles horizontally. A tile passing x < -DeltaX jumps right by DeltaX times the
 * tile count, so evenly spaced tiles wrap endlessly.
 */
using UnityEngine;
using System.Collections.Generic;

public class BackgroundRepeat : MonoBehaviour {
	public float Speed;
	public float DeltaX;

	public List<Transform> m_cacheTranses = new List<Transform>();
	
	public void Move(float deltaTime) {
		foreach(var tr in m_cacheTranses) {
			Vector3 p = tr.position;
			p.x += Speed * deltaTime;
			tr.position = p;

			if(tr.position.x < DeltaX * -1) {
				Vector3 p2 = tr.position;
				p2.x += DeltaX * m_cacheTranses.Count;
				tr.position = p2;
			}
		}
	}
}
