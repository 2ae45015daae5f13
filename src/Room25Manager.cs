/*
 * Runs the puzzle on the generated board. The player is parented to a face transform, so it moves
 * along whenever that face moves. Clicking a neighbouring face starts a walk through
 * CharacterManager, which later calls movementEnded. An arrow calls Slide, which animates a row or
 * column over several frames in Update and only then rotates the faces array through SlideApply.
 * Both paths end in UpdateFacesState, which recomputes the clickable neighbours, teleport jumps
 * and laser deaths from the current array. The sliding and moving flags block new input until the
 * running action finishes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Room25Manager : Room25Generator {
    private Transform player;
    private CharacterManager characterManager;
    public float slidingAnimationDuration = 2f;
    public float slidingUpliftDistance = 20f;

    private bool sliding = false;
    private float slidingStarted;
    private int slidingX = -1, slidingY = -1;
    private bool slidingDirection;
    /// <summary>
    /// Row and column whose arrows are visible. A value of -1 hides them, since no index matches
    /// it.
    /// </summary>
    private int shownArrowsX = -1, shownArrowsY = -1;
    private bool moving = false;
    private int movingToX, movingToY;
    /// <summary>
    /// Target of a pending teleport, set by UpdateFacesState and read by the teleport callbacks.
    /// </summary>
    private int teleportingToX = -1, teleportingToY = -1;

    private void Awake() {
        player = transform.FindChild("Player");
        characterManager = player.GetComponent<CharacterManager>();
    }

    // Start is called before the first frame update
    void Start() {
        // The board must exist before the player can be parented to one of its faces.
        GenerateRoom();
        LevelDefinition levelDefinition = FindObjectOfType<LevelDefinition>();
        characterManager = FindObjectOfType<CharacterManager>();
        SetPlayerPosition(levelDefinition.initialPlayerPositionX, levelDefinition.initialPlayerPositionY);
    }
    
    public void ShowArrows(int x, int y) {
        this.shownArrowsX = x;
        this.shownArrowsY = y;
    }

    public void Slide(int x, int y, bool direction) {
        // Requests are dropped while another slide or walk is running. The change to the array
        // itself is deferred to UpdateSlidingAnimation.
        if (!sliding && !moving) {
            slidingStarted = Time.time;
            slidingX = x;
            slidingY = y;
            slidingDirection = direction;
            sliding = true;
        }
    }

    /// <summary>
    /// Rotates one column (x &gt; -1) or row (y &gt; -1) by one slot with wrap-around. Direction
    /// true turns [A,B,C,D,E] into [E,A,B,C,D], and false turns it into [B,C,D,E,A].
    /// </summary>
    private void SlideApply(int x, int y, bool direction) {
        if (x > -1) {
            if (direction) {
                Transform last = faces[x][N - 1];
                for (int i = N - 1; i > 0; i--) {
                    faces[x][i] = faces[x][i - 1];
                }
                faces[x][0] = last;
            } else {
                Transform first = faces[x][0];
                for (int i = 0; i < N - 1; i++) {
                    faces[x][i] = faces[x][i + 1];
                }
                faces[x][N - 1] = first;
            }
        } else if (y > -1) {
            if (direction) {
                Transform last = faces[N - 1][y];
                for (int i = N - 1; i > 0; i--) {
                    faces[i][y] = faces[i - 1][y];
                }
                faces[0][y] = last;
            } else {
                Transform first = faces[0][y];
                for (int i = 0; i < N - 1; i++) {
                    faces[i][y] = faces[i + 1][y];
                }
                faces[N - 1][y] = first;
            }
        }
        UpdatePosition();
        // Teleports are ignored here, so sliding a teleport face under the player does not trigger
        // a jump.
        UpdateFacesState(true);
    }

    private void UpdateFacesState(bool ignoreTeleport = false) {
        int currentX = -1, currentY = -1;
        int arrivoX = -1, arrivoY = -1;
        FaceRenderer playerFace = null;
        for (int y = 0; y < N; y++) {
            for (int x = 0; x < N; x++) {
                // Each face is reset to unclickable with its arrows off, and only the player's
                // usable neighbours are enabled again below.
                FaceRenderer face = faces[x][y].GetComponent<FaceRenderer>();
                face.SetFaceCoordinates(x, y);
                face.SetClickable(false);
                face.SetFreccineAllDisabled();
                if (face.GetFaceType() == FaceRenderer.FaceType.ARRIVO) {
                    arrivoX = x;
                    arrivoY = y;
                }
                if (player.parent == faces[x][y]) {
                    currentX = x;
                    currentY = y;
                    playerFace = face;
                    // Jumps to the first other teleport face in x-then-y scan order and returns
                    // early, and TeleportEnded later recomputes the state from the destination. If
                    // there is no second teleport, the player stays put and the arrows are shown.
                    if (!ignoreTeleport && face.GetFaceType() == FaceRenderer.FaceType.TELETRASPORTO) {
                        for (int i = 0; i < N; i++) {
                            for (int j = 0; j < N; j++) {
                                if (i == x && j == y) continue;
                                FaceRenderer otherFace = faces[i][j].GetComponent<FaceRenderer>();
                                if (otherFace.GetFaceType() == FaceRenderer.FaceType.TELETRASPORTO) {
                                    teleportingToX = i;
                                    teleportingToY = j;
                                    characterManager.StartTeleportAnimation();
                                    return;
                                }
                            }
                        }
                    }
                    ShowArrows(x, y);
                }
            }
        }
        // The exit counts as blocked if any laser face reports a hit on the exit's cell.
        bool arrivoFreeOfLazer = true;
        for (int y = 0; y < N; y++) {
            for (int x = 0; x < N; x++) {
                FaceRenderer face = faces[x][y].GetComponent<FaceRenderer>();
                if (face.GetFaceType() == FaceRenderer.FaceType.LAZER && face.LazerHit(arrivoX, arrivoY)) {
                    arrivoFreeOfLazer = false;
                }
            }
        }

        // A step needs both facing sides free of obstacles.
        Transform north = currentY < N - 1 ? faces[currentX][currentY + 1] : null;
        // North is y + 1, south y - 1, west x - 1 and east x + 1. A neighbour beyond the board
        // edge stays null and is skipped.
        Transform south = currentY > 0 ? faces[currentX][currentY - 1] : null;
        Transform west = currentX > 0 ? faces[currentX - 1][currentY] : null;
        Transform east = currentX < N - 1 ? faces[currentX + 1][currentY] : null;

        if (north != null) {
            FaceRenderer northFace = north.GetComponent<FaceRenderer>();
            bool enabled = !northFace.HasObstacle(FaceRenderer.Side.SOUTH) && !playerFace.HasObstacle(FaceRenderer.Side.NORTH);
            // Stepping onto the exit is refused while a laser crosses it.
            if (northFace.GetFaceType() == FaceRenderer.FaceType.ARRIVO && !arrivoFreeOfLazer) {
                enabled = false;
            }
            northFace.SetClickable(enabled);
            playerFace.SetFreccineActive(FaceRenderer.Side.NORTH, enabled);
        }

        if (south != null) {
            FaceRenderer southFace = south.GetComponent<FaceRenderer>();
            bool enabled = !southFace.HasObstacle(FaceRenderer.Side.NORTH) && !playerFace.HasObstacle(FaceRenderer.Side.SOUTH);
            if (southFace.GetFaceType() == FaceRenderer.FaceType.ARRIVO && !arrivoFreeOfLazer) {
                enabled = false;
            }
            southFace.SetClickable(enabled);
            playerFace.SetFreccineActive(FaceRenderer.Side.SOUTH, enabled);
        }

        if (west != null) {
            FaceRenderer westFace = west.GetComponent<FaceRenderer>();
            bool enabled = !westFace.HasObstacle(FaceRenderer.Side.EAST) && !playerFace.HasObstacle(FaceRenderer.Side.WEST);
            if (westFace.GetFaceType() == FaceRenderer.FaceType.ARRIVO && !arrivoFreeOfLazer) {
                enabled = false;
            }
            westFace.SetClickable(enabled);
            playerFace.SetFreccineActive(FaceRenderer.Side.WEST, enabled);
        }

        if (east != null) {
            FaceRenderer eastFace = east.GetComponent<FaceRenderer>();
            bool enabled = !eastFace.HasObstacle(FaceRenderer.Side.WEST) && !playerFace.HasObstacle(FaceRenderer.Side.EAST);
            if (eastFace.GetFaceType() == FaceRenderer.FaceType.ARRIVO && !arrivoFreeOfLazer) {
                enabled = false;
            }
            eastFace.SetClickable(enabled);
            playerFace.SetFreccineActive(FaceRenderer.Side.EAST, enabled);
        }

        // The first laser that hits the player's cell disables input and starts the death
        // animation, and died keeps this from firing again.
        bool died = false;
        for (int y = 0; y < N; y++) {
            for (int x = 0; x < N; x++) {
                if (!died) {
                    FaceRenderer face = faces[x][y].GetComponent<FaceRenderer>();
                    if (face.GetFaceType() == FaceRenderer.FaceType.LAZER && face.LazerHit(currentX, currentY)) {
                        died = true;
                        DisableAllClicks();
                        characterManager.StartDeath();
                    }
                }
            }
        }
    }

    private void SetPlayerPosition(int x, int y, bool ignoreTeleport = false) {
        // Reparenting makes the player follow its face during later slides.
        player.parent = faces[x][y];
        player.transform.localPosition = Vector3.zero;
        characterManager.ResetPosition();
        UpdateFacesState(ignoreTeleport);
    }
    
    public void OnFaceClick(int toX, int toY) {
        if (!moving && !sliding) {
            // Reaching the exit ends the game at once. FindObjectsOfTypeAll is used because it
            // also returns the popup while that popup is inactive.
            if (faces[toX][toY].GetComponent<FaceRenderer>().GetFaceType() == FaceRenderer.FaceType.ARRIVO) {
                DisableAllClicks();
                Debug.Log("VITTORIA!");
                Debug.Log(Resources.FindObjectsOfTypeAll<YouWinPopup>()[0]);
                Resources.FindObjectsOfTypeAll<YouWinPopup>()[0].gameObject.SetActive(true);
            } else {
                int currentX = -1, currentY = -1;
                for (int y = 0; y < N; y++) {
                    for (int x = 0; x < N; x++) {
                        if (player.parent == faces[x][y]) {
                            currentX = x;
                            currentY = y;
                        }
                    }
                }

                // X is compared first. Because UpdateFacesState enables only orthogonal
                // neighbours, at most one coordinate differs for those faces.
                if (toX < currentX) {
                    characterManager.movePlayer(CharacterManager.Direction.West);
                } else if (toX > currentX) {
                    characterManager.movePlayer(CharacterManager.Direction.East);
                } else if (toY < currentY) {
                    characterManager.movePlayer(CharacterManager.Direction.South);
                } else if (toY > currentY) {
                    characterManager.movePlayer(CharacterManager.Direction.North);
                }

                moving = true;
                DisableAllClicks();
                // The target is applied only in movementEnded, once CharacterManager finishes the
                // walk.
                movingToX = toX;
                movingToY = toY;
            }
        }
    }

    private void DisableAllClicks() {
        for (int x = 0; x < N; x++) {
            for (int y = 0; y < N; y++) {
                FaceRenderer face = faces[x][y].GetComponent<FaceRenderer>();
                face.SetClickable(false);
                face.SetFreccineAllDisabled();
            }
        }
        ShowArrows(-1, -1);
    }

    void Update() {
        UpdateSlidingAnimation();
        UpdateArrowsVisibility();
    }

    private void UpdateSlidingAnimation() {
        if (sliding) {
            // The duration is split into N + 3 equal segments, 0.25 s each by default. N segments
            // move the faces of the line, two carry the wrapping face across, and one lowers it.
            float singleAnimationLength = slidingAnimationDuration / (3 + N);
            // The face at the end the line moves toward is lifted and carried back, instead of
            // sliding.
            int ignoreFaceId = slidingDirection ? N - 1 : 0;
            for (int i = 0; i < 3 + N; i++) {
                // Faces start one after another from the moving end. For direction true, face 4
                // starts at 0 s and face 0 at 1.0 s, while for false face 0 starts first. The last
                // three segments start at i times the segment length in both directions.
                float currentAnimationStarted = slidingStarted + (slidingDirection && i < N ? N - i - 1 : i) * singleAnimationLength;
                float currentAnimationEnded = currentAnimationStarted + singleAnimationLength;
                if (Time.time >= currentAnimationStarted) {
                    // t is clamped to 1, so finished segments keep writing their final pose each
                    // frame.
                    float t = Mathf.Min(1f, (Time.time - currentAnimationStarted) / (currentAnimationEnded - currentAnimationStarted));
                    
                    if (i < N) {
                        float delta = faceSize * (slidingDirection ? 1 : -1) * t;
                        float deltaY = slidingUpliftDistance * t;
                        if (slidingX > -1) {
                            Vector3 newPosition = computeFacePosition(slidingX, i);
                            if (i == ignoreFaceId)
                                newPosition.y += deltaY;
                            else
                                newPosition.z += delta;
                            faces[slidingX][i].localPosition = newPosition;
                        } else if (slidingY > -1) {
                            Vector3 newPosition = computeFacePosition(i, slidingY);
                            if (i == ignoreFaceId)
                                newPosition.y += deltaY;
                            else
                                newPosition.x += delta;
                            faces[i][slidingY].localPosition = newPosition;
                        }
                    }
                    if (i == N || i == N + 1) {
                        // Over these two segments the lifted face moves by size - faceSize, 80 by
                        // default, to the opposite end. t2 runs from 0 to 0.5 in the first segment
                        // and from 0.5 to 1 in the second.
                        float t2 = (t + (i == N + 1 ? 1 : 0)) / 2f;
                        if (slidingX >= 0) {
                            Vector3 newPosition = computeFacePosition(slidingX, ignoreFaceId);
                            newPosition.y += slidingUpliftDistance;
                            newPosition.z += (size - faceSize) * (slidingDirection ? -1 : 1) * t2;
                            faces[slidingX][ignoreFaceId].localPosition = newPosition;
                        } else if (slidingY >= 0) {
                            Vector3 newPosition = computeFacePosition(ignoreFaceId, slidingY);
                            newPosition.y += slidingUpliftDistance;
                            newPosition.x += (size - faceSize) * (slidingDirection ? -1 : 1) * t2;
                            faces[ignoreFaceId][slidingY].localPosition = newPosition;
                        }
                    }
                    if (i == N + 2) {
                        float deltaY = slidingUpliftDistance * (1f - t);
                        if (slidingX > -1) {
                            Vector3 newPosition = computeFacePosition(slidingX, ignoreFaceId);
                            newPosition.y += deltaY;
                            newPosition.z += (size - faceSize) * (slidingDirection ? -1 : 1);
                            faces[slidingX][ignoreFaceId].localPosition = newPosition;
                        } else if (slidingY > -1) {
                            Vector3 newPosition = computeFacePosition(ignoreFaceId, slidingY);
                            newPosition.y += deltaY;
                            newPosition.x += (size - faceSize) * (slidingDirection ? -1 : 1);
                            faces[ignoreFaceId][slidingY].localPosition = newPosition;
                        }
                    }
                }
            }
                
            // After the full duration, the array is rotated to match the drawn positions, and
            // SlideApply snaps each face to its new slot.
            if (Time.time - slidingStarted > slidingAnimationDuration) {
                sliding = false;
                SlideApply(slidingX, slidingY, slidingDirection);
            }
        }
    }

    private void UpdateArrowsVisibility() {
        for (int i = 0; i < N; i++) {
            // Arrows are hidden during any slide or walk, whatever was last passed to ShowArrows.
            arrowsX[0][i].gameObject.SetActive(!sliding && !moving && i == shownArrowsX);
            arrowsX[1][i].gameObject.SetActive(!sliding && !moving && i == shownArrowsX);
            arrowsY[0][i].gameObject.SetActive(!sliding && !moving && i == shownArrowsY);
            arrowsY[1][i].gameObject.SetActive(!sliding && !moving && i == shownArrowsY);
        }
    }

    public void movementEnded() {
        moving = false;
        SetPlayerPosition(movingToX, movingToY);
    }

    /// <summary>
    /// Moves the player onto the destination teleport in the middle of the animation, without
    /// recomputing the board.
    /// </summary>
    public void TeleportIsInTheMiddle() {
        player.parent = faces[teleportingToX][teleportingToY];
        player.transform.localPosition = Vector3.zero;
    }

    public void TeleportEnded() {
        // ignoreTeleport stops the arrival teleport from sending the player straight back.
        SetPlayerPosition(teleportingToX, teleportingToY, true);
    }

    public void GameOver() {
        Resources.FindObjectsOfTypeAll<GameOverPopup>()[0].gameObject.SetActive(true);
    }
}
