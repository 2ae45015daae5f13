/*
 * Sways the camera in local x and y toward an offset set by the mouse, closing deltaTime/smoothing
 * of the gap each frame, and keeps it aimed at CameraAnimation's look-at point, read once in
 * Awake.
 */
using UnityEngine;

public class CameraPan : MonoBehaviour {

	private Vector3 lookAt;

    public float strengthX = 10;
    public float strengthY = 5;
    public float smoothing = 1.5f;

    void Awake()
    {
        lookAt = FindObjectOfType<CameraAnimation>().GetLookAt();
    }

	// Update is called once per frame
	void Update () {

        float mouseX = Mathf.Clamp(Input.mousePosition.x, 0, Screen.width);
        float mouseY = Mathf.Clamp(Input.mousePosition.y, 0, Screen.height);

        // The screen centre gives 0; the right edge gives 0.5 * strengthX, which is 5 by default.
        float movementX = ((mouseX - Screen.width /2) / Screen.width) * strengthX;
        float movementY = ((mouseY - Screen.height / 2) / Screen.height) * strengthY;
		float x = transform.localPosition.x;
		float y = transform.localPosition.y;

		x += Time.deltaTime *(movementX - x)/smoothing;
		y += Time.deltaTime *(movementY - y)/smoothing;

        transform.localPosition = new Vector3(x, y, 0);
        transform.LookAt(lookAt);
    }
}
