/*
 * Builds the 5×5 board of face tiles, plus one arrow on each side of every column and row, all as
 * children of this object. A subclass calls GenerateRoom once. It allocates the arrays,
 * instantiates the faces from the level definition, places the arrows, then positions the faces.
 * UpdatePosition and computeFacePosition can lay the faces out again after the arrays are
 * reordered. Faces are indexed faces[x][y], with x along world X and y along world Z.
 */
using UnityEngine;

public abstract class Room25Generator : MonoBehaviour {
    public const int N = 5;
    public Transform face;
    public float faceSize = 20f;
    public Transform arrow;
    public float arrowsDistance = 5f;
    protected float size;

    /// <summary>
    /// Indexed [x][y]. Which face sits in a slot can change when a row or column is rotated, and a
    /// slot's position is computed from its indices.
    /// </summary>
    protected Transform[][] faces;
    /// <summary>
    /// Outer index 0 holds the arrows whose direction is true, and index 1 holds those whose
    /// direction is false.
    /// </summary>
    protected Transform[][] arrowsX;
    protected Transform[][] arrowsY;

    protected void GenerateRoom() {
        size = N * faceSize;

        faces = new Transform[N][];
        for (int i = 0; i < N; i++) faces[i] = new Transform[N];
        arrowsX = new Transform[2][];
        arrowsX[0] = new Transform[N];
        arrowsX[1] = new Transform[N];
        arrowsY = new Transform[2][];
        arrowsY[0] = new Transform[N];
        arrowsY[1] = new Transform[N];

        CreateFaces();
        CreateArrows();
        UpdatePosition();
    }

    private void CreateFaces() {
        LevelDefinition levelDefinition = FindObjectOfType<LevelDefinition>();

        int j = 0;
        for (int y = 0; y < N; y++) {
            for (int x = 0; x < N; x++) {
                Transform newFace = Instantiate(face, transform);

                FaceRenderer faceRenderer = newFace.GetComponent<FaceRenderer>();
                // Level data is flat in row-major order, so face (x=2, y=1) reads index 1*5+2 = 7.
                faceRenderer.SetFaceType(levelDefinition.facesType[y * N + x]);
                faceRenderer.SetOrientation(levelDefinition.facesOrientation[y * N + x]);
                faceRenderer.SetFaceCoordinates(x, y);

                faces[x][y] = newFace;

                TextMesh additionalText = newFace.GetComponentInChildren<TextMesh>();
                if (additionalText != null && additionalText.gameObject.activeInHierarchy) {
                    // j counts only faces whose label is active, so the numbering skips faces that
                    // have no visible TextMesh.
                    additionalText.text = j++ + "";
                }
            }
        }
    }

    private void CreateArrows() {
        // The offset centres the grid on the parent. With faceSize 20, size is 100 and offset is
        // -40, so indices 0..4 map to -40..40.
        float offset = faceSize / 2f - size / 2f;

        for (int i = 0; i < N; i++) {
            foreach (bool dir in new bool[] { true, false }) {
                // Each column gets one arrow on each side, at z = ±(size/2 + arrowsDistance),
                // which is ±55 by default. The false arrow is turned 180° to face the other way.
                Vector3 pos = new Vector3(i * faceSize + offset, 0f, (size / 2f + arrowsDistance) * (dir ? 1 : -1));
                Transform newArrow = Instantiate(arrow, pos, Quaternion.identity, transform);
                if (!dir) {
                    newArrow.Rotate(Vector3.up, 180f);
                }

                arrowsX[dir ? 0 : 1][i] = newArrow;

                Arrow arrowScript = newArrow.GetComponentInChildren<Arrow>();
                arrowScript.direction = dir;
                arrowScript.x = i;
                // y = -1 marks this arrow as acting on column x. The row arrows below use x = -1
                // instead.
                arrowScript.y = -1;
            }
        }
        
        for (int i = 0; i < N; i++) {
            foreach (bool dir in new bool[] { true, false }) {
                Vector3 pos = new Vector3((size / 2f + arrowsDistance) * (dir ? 1 : -1), 0f, i * faceSize + offset);
                Transform newArrow = Instantiate(arrow, pos, Quaternion.identity, transform);
                newArrow.Rotate(dir ? Vector3.up : Vector3.down, 90f);
                
                arrowsY[dir ? 0 : 1][i] = newArrow;

                Arrow arrowScript = newArrow.GetComponentInChildren<Arrow>();
                arrowScript.direction = dir;
                arrowScript.x = -1;
                arrowScript.y = i;
            }
        }
    }

    protected void UpdatePosition() {
        for (int y = 0; y < N; y++) {
            for (int x = 0; x < N; x++) {
                // Snaps each face to the grid slot of its array indices, which discards any
                // animation offset.
                faces[x][y].localPosition = computeFacePosition(x, y);
            }
        }
    }

    protected Vector3 computeFacePosition(int x, int y) {
        float offset = faceSize / 2f - size / 2f;
        return new Vector3(x * faceSize + offset, 0f, y * faceSize + offset);
    }
}
