using UnityEngine;

/// <summary>
/// Component with empty lifecycle methods; it holds no state and reacts to nothing.
/// </summary>
public class GameOverPopup : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
