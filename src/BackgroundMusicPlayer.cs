using UnityEngine;

/// <summary>
/// Keeps one music player alive across scene loads; a second copy destroys itself.
/// </summary>
public class BackgroundMusicPlayer : MonoBehaviour {
    public static BackgroundMusicPlayer instance;

    void Awake() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
