using UnityEngine;

public class CreditsScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Scrolls up at 30 units per second.
        transform.position = new Vector3(transform.position.x, transform.position.y + (Time.deltaTime * 30), transform.position.z);
        // Leaves once the credits rise a twentieth of the screen height above its top; with height
        // 1080 that is y >= 1134.
        if (transform.position.y - Screen.height >= Screen.height/20)
        {
            LevelManager man = FindObjectOfType<LevelManager>();
            man.LoadLevel("StartMenu");
        }
	}
}
