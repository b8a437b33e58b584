/*
 * Forwards one scroll step to every BackgroundRepeat layer, in array order.
 */
using UnityEngine;

public class BackgroundController : MonoBehaviour {
	public BackgroundRepeat[] BackgroundRepeatMaps;

	public void Move(float delta) {
		foreach(var map in BackgroundRepeatMaps) {
			map.Move(delta);
		}
	}
}
