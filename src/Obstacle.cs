using UnityEngine;

/// <summary>
/// Both methods are empty, so this component does no work per frame.
/// </summary>
public class Obstacle : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
