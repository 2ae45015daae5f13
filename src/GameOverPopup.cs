using UnityEngine;

/// <summary>
/// Marker type that Room25Manager finds, even when inactive, and shows on a game over.
/// </summary>
public class GameOverPopup : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
