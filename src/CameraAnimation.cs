/*
 * Flies the camera once from initialPosition to finalPosition over duration seconds with
 * smoothstep easing, aiming it at lookAt each frame. CameraPan is turned off in Start and switched
 * back on in the frame after t reaches 1.
 */
using UnityEngine;

public class CameraAnimation : MonoBehaviour
{

    public Vector3 initialPosition;
    public Vector3 finalPosition = new Vector3(0f, 119f, -106f);
    public Vector3 lookAt = new Vector3(0f, 0f, -22.8f);
    public float duration = 5;

    private float t = 0;
    private bool ended = false;

    private CameraPan cameraPan;

    void Awake()
    {
        cameraPan = FindObjectOfType<CameraPan>() ;
    }

    // Use this for initialization
    void Start()
    {
        cameraPan.enabled = false;
    }
	
    public Vector3 GetLookAt()
    {
        return lookAt;
    }

	// Update is called once per frame
	void Update () {
        if (!ended)
        {
            if (t < 1)
            {
                // With duration 5, each second adds 0.2 to t.
                t += Time.deltaTime / duration;
                transform.position = Vector3.Lerp(initialPosition, finalPosition, Mathf.SmoothStep(0, 1, t));
                transform.LookAt(lookAt);
            }
            else
            {
                ended = true;
                cameraPan.enabled = true;
            }
        }
    }
}
