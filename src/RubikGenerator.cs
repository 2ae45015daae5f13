/*
 * Builds the six sides of an n×n cube shell out of face instances, centred on the world origin.
 * Each tile is first placed flat at height size/2 and then rotated about the origin. Vector3.one
 * marks the bottom side, which is flipped 180° about the left axis. The four unit axes each turn
 * the top layer 90° onto one of the sides.
 */
using UnityEngine;

public class RubikGenerator : MonoBehaviour {
    public Transform rubikFace;
    public int n = 3;
    public float faceSize = 20f;
    private float size;
    private Transform[][][] faces;

    private void Start() {
        size = n * faceSize;
        float offset = faceSize / 2f - size / 2f;

        Vector3[] dirs = new Vector3[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(0f, 0f, 1f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 0f, -1f), Vector3.one };
        foreach (Vector3 dir in dirs) {
            for (int x = 0; x < n; x++) {
                for (int y = 0; y < n; y++) {
                    Vector3 pos = new Vector3(x * faceSize + offset, size / 2f, y * faceSize + offset);
                    Transform newFace = Instantiate(rubikFace, pos, Quaternion.identity, transform);
                    if (dir == Vector3.one) {
                        newFace.RotateAround(Vector3.zero, Vector3.left, 180f);
                    } else {
                        newFace.RotateAround(Vector3.zero, dir, 90f);
                    }
                }
            }
        }
    }
}
