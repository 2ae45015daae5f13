/*
 * Turns background music back on, then swaps this control for the Mute one.
 */
using UnityEngine;

public class Unmute : MonoBehaviour
{
    public void execute() {
        if (BackgroundMusicPlayer.instance != null) {
            BackgroundMusicPlayer.instance.gameObject.SetActive(true);
        }
        // FindObjectsOfTypeAll also returns inactive objects, so the hidden Mute control is found.
        Mute mute = Resources.FindObjectsOfTypeAll<Mute>()[0];
        if (mute != null) {
            mute.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
