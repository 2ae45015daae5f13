using UnityEngine;

/// <summary>
/// Removes its object on the first Start, so it exists only in the editor or scene setup.
/// </summary>
public class DestroyOnStart : MonoBehaviour {

    // Use this for initialization
    void Start()
    {
        Destroy(gameObject);
    }
}
