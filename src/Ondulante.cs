using UnityEngine;

/// <summary>
/// Moves the object up and down smoothly, one full cycle every PERIOD seconds.
/// </summary>
public class Ondulante : MonoBehaviour
{
    public const float PERIOD = 0.75f;
    private float initialY;
    public float plusY = 1f;

    // Start is called before the first frame update
    void Start()
    {
        initialY = transform.localPosition.y;
    }

    // Update is called once per frame
    void Update()
    {
        // t stays in 0..1, so the height swings between initialY and initialY + plusY.
        float t = (Mathf.Sin(2 * Mathf.PI * Time.time / PERIOD) + 1)/2;
        transform.localPosition = new Vector3(transform.localPosition.x, initialY + t * plusY, transform.localPosition.z);
    }
}
