using UnityEngine;

/// <summary>
/// Marker type that Room25Manager finds, even when inactive, and shows on a win.
/// </summary>
public class YouWinPopup : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
