/*
 * Flip-book animation: keeps one child of this object active at a time, stepping to the next at
 * meshFrameRate per second and wrapping after the last.
 */
using UnityEngine;

public class Cascata : MonoBehaviour {

    public int meshFrameRate = 5;
    private Transform[] frames;
    private int currentMeshIndex = -1;
    /// <summary>
    /// Negative infinity makes the first Update step at once, from -1 to child 0.
    /// </summary>
    private float currentMeshLastTime = float.NegativeInfinity;

    void Awake()
    {
        int numChildren = transform.childCount;
        frames = new Transform[numChildren];
        for (int i = 0; i < numChildren; i++)
            frames[i] = transform.GetChild(i);
    }

	
	// Update is called once per frame
	void Update () {
        if (Time.time - currentMeshLastTime > (1f / meshFrameRate))
        {
            currentMeshIndex = (currentMeshIndex + 1) % (frames.Length);
            currentMeshLastTime = Time.time;

            for (int i = 0; i < frames.Length; i++)
            {
                frames[i].gameObject.SetActive(i == currentMeshIndex);
            }
        }

	}
}
