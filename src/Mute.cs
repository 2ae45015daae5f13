/*
 * Turns music off: disables the background player's object if there is one, then activates the
 * first Unmute object found, inactive ones included, and hides this one.
 */
using UnityEngine;

public class Mute : MonoBehaviour {

	public void execute () {
        if (BackgroundMusicPlayer.instance != null)
        {
            BackgroundMusicPlayer.instance.gameObject.SetActive(false);
        }
        Unmute unmuteScript = Resources.FindObjectsOfTypeAll<Unmute>()[0];
        if( unmuteScript != null)
        {
            unmuteScript.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }

}
