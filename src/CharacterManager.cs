/*
 * Moves the player character over a grid of 32-unit cells, animates it by swapping meshes and
 * plays its sounds. movePlayer sets a target cell and, if needed, a turn toward its heading.
 * FixedUpdate then runs one state per physics step, in the priority turning, teleporting, moving
 * along X, moving along Z. The Room25Manager found in Start is told when a walk ends, and when a
 * teleport reaches its middle and its end.
 */
using UnityEngine;

public class CharacterManager : MonoBehaviour {

	/// <summary>
	/// Each array needs at least one mesh before nextFrame is called for it; with a single idle
	/// mesh the counter wraps before reaching 1, so no bleat plays.
	/// </summary>
	public Mesh[] frames;
	public Mesh[] idleFrames;
	public Mesh[] deathFrames;
    public AudioClip beeee1;
    public AudioClip beeee2;
    public AudioClip beeerrrrr;

	/// <summary>
	/// Speed is in local units per second: with a 0.02 s step that is 0.8 units per step, so one
	/// 32-unit cell takes 40 steps.
	/// </summary>
	private float movespeed = 40;
	private int frameRunning = 0; // Non mettere negativo
	private int frameIdle = 0;
    /// <summary>
    /// Starts at -1 so the first Death call shows deathFrames[0]; the running and idle counters
    /// increment before use, so their first call reaches index 1.
    /// </summary>
    private int frameDeath = -1;
	private int gotoX = 0;
	private int gotoZ = 0;
	private bool movingX = false;
	private bool movingZ = false;
    /// <summary>
    /// The arrival band is 1 unit wide, wider than a 0.8-unit step at 0.02 s, so a step cannot pass
    /// over it.
    /// </summary>
    private float movementPrecision = 0.5f;
	private bool turning = false;
	/// <summary>
	/// Each step turns by turningSpeed * deltaTime times the remaining angle, so turns slow as they
	/// close: a 90° gap at 0.02 s gives a 16.2° step.
	/// </summary>
	private float turningSpeed = 9;
	private float turningToAngle = 0;
    private float turningPrecision = 5;
    /// <summary>
    /// +1 raises the yaw and -1 lowers it; movePlayer picks the shorter way, and a fixed way for
    /// half turns.
    /// </summary>
    private int turningDirection =  0;
	private Animator localAnimator;
	private Rigidbody localRigidbody;
	private MeshFilter localMeshFilter;
	private Room25Manager room25Manager;
    private Transform trail;
    private float teleportStarted = 0;
    private float teleportStartEulerAngle = 0;
    private bool teleporting = false;
    private bool teleportingHalfDone = false;
    public float teleportAnimationDuration = 2;
    public int teleportAnimationRotations = 2;

    private AudioSource audio;
    private int nextBeeee = 0;

    public enum AnimazioneCorrente
    {
        Running,
        Idle,
        Death
    }

    /// <summary>
    /// Headings: North is +Z at yaw 270, East is +X at 0, South is -Z at 90, and West is -X at 180.
    /// </summary>
    public enum Direction
    {
        North,
        East,
        South,
        West
    }

	// Use this for initialization
	void Start () {
		// movePlayer, nextFrame and StartDeath use these references, so they need Start to have
		// run; a Trail child is required.
		localAnimator = GetComponent<Animator> ();
		localRigidbody = GetComponent<Rigidbody> ();
		localMeshFilter = GetComponent<MeshFilter> ();
		room25Manager = FindObjectOfType<Room25Manager> ();
        trail = transform.FindChild("Trail");
        audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {

    }

    /// <summary>
    /// Only one branch runs per step, so a walk queued with a turn starts after the turn ends, and
    /// walking pauses during a teleport.
    /// </summary>
    void FixedUpdate(){
		if (turning) {
            Vector3 eu = transform.rotation.eulerAngles;

            // DeltaAngle handles the wrap, so a yaw of 358 against a target of 0 counts as 2° and
            // snaps.
            if (Mathf.Abs(Mathf.DeltaAngle(eu.y, turningToAngle)) <= turningPrecision)
            {
                transform.eulerAngles = new Vector3(0, turningToAngle, 0);
                turning = false;
            }
            else
            {
                transform.Rotate(new Vector3(0, (turningDirection) * turningSpeed * Time.deltaTime * Mathf.Abs(Mathf.DeltaAngle(turningToAngle, eu.y)), 0));
            }
		}  
        else if (teleporting)
        {
            float curTime = (Time.time - teleportStarted) / teleportAnimationDuration;
            if (curTime >= 1)
            {
                teleporting = false;
                transform.eulerAngles = new Vector3(0, teleportStartEulerAngle, 0);
                room25Manager.TeleportEnded();
                trail.gameObject.SetActive(true);
                trail.GetComponent<TrailRenderer>().Clear();

            } else {
                
                // This runs once past halfway: the trail is turned off and cleared before the
                // manager's call, so a position change made there leaves no streak until the trail
                // is re-enabled at the end.
                if (!teleportingHalfDone && curTime > 0.5f)
                {
                    teleportingHalfDone = true;
                    trail.gameObject.SetActive(false);
                    room25Manager.TeleportIsInTheMiddle();
                    trail.GetComponent<TrailRenderer>().Clear();
                }


                float smoothstep = Mathf.SmoothStep(0, 1, curTime);
                // The amount rises to 1 at halfway and falls back to 0, where the character is
                // 0.05 wide and 2 tall. For example, progress 0.25 gives smoothstep 0.15625 and
                // amount 0.3125, so the character is 0.6875 wide and 1.3125 tall, with 112.5° of
                // spin for 2 rotations.
                float curScaleAmount = (smoothstep > 0.5f ? Mathf.Abs(1 - smoothstep) : smoothstep) * 2;
                float curRotationY = smoothstep * teleportAnimationRotations * 360;


                transform.eulerAngles = new Vector3(0, teleportStartEulerAngle + curRotationY, 0);
                transform.localScale = new Vector3(
                                                    Mathf.Max(0.05f, 1 - curScaleAmount), 
                                                    1 + curScaleAmount, 
                                                    Mathf.Max(0.05f, 1 - curScaleAmount) 
                    );
            }
        }
        else if (movingX)
        {
            // Arriving within movementPrecision moves the rigidbody onto the exact cell and ends
            // the walk. Otherwise each step moves movespeed * deltaTime toward the target with z
            // pinned to the target row, and the Z branch below mirrors this with x pinned.
            if (Mathf.Abs(transform.localPosition.x - (gotoX * 32)) <= movementPrecision){
                localRigidbody.MovePosition (new Vector3 (gotoX * 32, transform.localPosition.y, transform.localPosition.z));
            localAnimator.SetTrigger ("StopMoving");
			movingX = false;
            room25Manager.movementEnded();
			} else {
				// Sto muovendo X
				if (transform.localPosition.x < gotoX * 32 - movementPrecision){
					// Sono sotto il limite
					transform.localPosition = new Vector3 (transform.localPosition.x + movespeed * Time.deltaTime, transform.localPosition.y, gotoZ * 32);
				} else if (transform.localPosition.x > gotoX * 32 + movementPrecision){
					// Sono sopra il limite
					transform.localPosition = new Vector3 (transform.localPosition.x - movespeed * Time.deltaTime, transform.localPosition.y, gotoZ * 32);
				}
			}
		} else if (movingZ){
			if (Mathf.Abs(transform.localPosition.z - (gotoZ * 32)) <= movementPrecision){
				localRigidbody.MovePosition (new Vector3 (transform.localPosition.x, transform.localPosition.y, gotoZ * 32));
			localAnimator.SetTrigger ("StopMoving");
			movingZ = false;
            room25Manager.movementEnded();
            } else {
            // Sto muovendo Z
            if (transform.localPosition.z < gotoZ * 32 - movementPrecision){
				// Sono sotto il limite
					transform.localPosition = new Vector3 (gotoX * 32, transform.localPosition.y, transform.localPosition.z + movespeed * Time.deltaTime);
				} else if (transform.localPosition.z > gotoZ * 32 + movementPrecision){
				// Sono sopra il limite
					transform.localPosition = new Vector3 (gotoX * 32, transform.localPosition.y, transform.localPosition.z - movespeed * Time.deltaTime);
				}
			}
		}
	}


	/// <summary>
	/// Advances one mesh frame for the given animation; called by the animation clips' events.
	/// </summary>
	public void nextFrame(AnimazioneCorrente animazione){
		// Counters wrap at the array length, so 4 running meshes show 1, 2, 3, 0, 1.
		if (animazione == AnimazioneCorrente.Running) {
			frameRunning++;
			if (frameRunning >= frames.Length)
				frameRunning = 0;
			localMeshFilter.mesh = frames [frameRunning];
		} else if (animazione == AnimazioneCorrente.Idle) {
			frameIdle++;
			if (frameIdle >= idleFrames.Length)
				frameIdle = 0;

            if (frameIdle == 1) // Questo è il frame dove fa 'bèèèè'
            {
                // Random.value above 0.25 bleats about 75% of the time, alternating the two clips;
                // otherwise frame 0 replaces frame 1.
                if ( Random.value > 0.25f ) {
                    audio.clip = nextBeeee == 0 ? beeee1 : beeee2;
                    nextBeeee = (nextBeeee + 1) % 2;
                    audio.Play();
                    localMeshFilter.mesh = idleFrames[frameIdle];
                } else {
                    // Mostro il frame vuoto
                    localMeshFilter.mesh = idleFrames[0];
                    }

            } else
            {
                localMeshFilter.mesh = idleFrames[frameIdle];
            }
            
		} else if (animazione == AnimazioneCorrente.Death) {
            // Death clamps at its last mesh instead of wrapping, and frameDeath is never reset, so
            // later calls hold the final pose.
            frameDeath += 1;
            if (frameDeath >= deathFrames.Length)
                frameDeath = deathFrames.Length - 1;
			localMeshFilter.mesh = deathFrames [frameDeath];
		}
	}

    /// <summary>
    /// Snaps an angle to the nearest of 0, 90, 180, 270; 350 maps to 0, as 360 is the same as 0.
    /// </summary>
    int getNiceAngle(float angle)
    {
        angle = Mathf.Abs(angle % 360); // angle in [0, 360]
        int angleChoosen = 0;
        float currentBest = Mathf.Min(angle, 360 - angle);
        
        // A candidate wins only when it is strictly closer, so ties go to the smaller angle: 135
        // gives 90, and 100 also gives 90.
        if (Mathf.Abs(angle - 90) < currentBest)
        {
            angleChoosen = 90;
            currentBest = Mathf.Abs(angle - 90);
        }
        if (Mathf.Abs(angle - 180) < currentBest)
        {
            angleChoosen = 180;
            currentBest = Mathf.Abs(angle - 180);
        }
        if (Mathf.Abs(angle - 270) < currentBest)
        {
            angleChoosen = 270;
            currentBest = Mathf.Abs(angle - 270);
        }
        return angleChoosen;
    }

    /// <summary>
    /// Calls are dropped while movingX or movingZ is set. Otherwise the target moves one cell at
    /// once and, if the snapped yaw differs from the heading, a turn starts; for example, facing 0
    /// and going North turns -1 through 359 down to 270.
    /// </summary>
    public void movePlayer(Direction direzione){
        if (!movingX && !movingZ)
        {
            switch (direzione)
            {
                case Direction.North:
                    localAnimator.SetTrigger("StartMoving");
                    gotoZ += 1;
                    if (getNiceAngle(transform.rotation.eulerAngles.y) != 270)
                    {

                        // The yaw is rounded to a right angle first, so one read back a hair off
                        // still matches its case.
                        switch (getNiceAngle(transform.rotation.eulerAngles.y))
                        {
                            case 0:
                                turningDirection = -1;
                                break;
                            case 90:
                                turningDirection = 1;
                                break;
                            case 180:
                                turningDirection = 1;
                                break;
                            case 270:
                                turningDirection = 0;
                                break;
                        }

                        turningToAngle = 270;
                        turning = true;
                    }
                    movingZ = true;
                    break;

                case Direction.West:
                    localAnimator.SetTrigger("StartMoving");
                    gotoX -= 1;
                    if (getNiceAngle(transform.rotation.eulerAngles.y) != 180)
                    {

                        switch (getNiceAngle(transform.rotation.eulerAngles.y))
                        {
                            case 0:
                                turningDirection = 1;
                                break;
                            case 90:
                                turningDirection = 1;
                                break;
                            case 180:
                                turningDirection = 0;
                                break;
                            case 270:
                                turningDirection = -1;
                                break;
                        }
                        turningToAngle = 180;
                        turning = true;
                    }
                    movingX = true;
                    break;

                case Direction.South:
                    localAnimator.SetTrigger("StartMoving");
                    gotoZ -= 1;
                    if (getNiceAngle(transform.rotation.eulerAngles.y) != 90)
                    {

                        switch (getNiceAngle(transform.rotation.eulerAngles.y))
                        {
                            case 0:
                                turningDirection = 1;
                                break;
                            case 90:
                                turningDirection = 0;
                                break;
                            case 180:
                                turningDirection = -1;
                                break;
                            case 270:
                                turningDirection = -1;
                                break;
                        }

                        turningToAngle = 90;
                        turning = true;
                    }
                    movingZ = true;
                    break;

                case Direction.East:
                    localAnimator.SetTrigger("StartMoving");
                    gotoX += 1;
                    if (getNiceAngle(transform.rotation.eulerAngles.y) != 0)
                    {

                        switch (getNiceAngle(transform.rotation.eulerAngles.y))
                        {
                            case 0:
                                turningDirection = 0;
                                break;
                            case 90:
                                turningDirection = -1;
                                break;
                            case 180:
                                turningDirection = -1;
                                break;
                            case 270:
                                turningDirection = 1;
                                break;
                        }

                        turningToAngle = 0;
                        turning = true;
                    }
                    movingX = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Also restores unit scale after a teleport stretch; the motion flags and rotation are left as
    /// they are.
    /// </summary>
    public void ResetPosition()
    {
        gotoX = 0;
        gotoZ = 0;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Only records the start time and yaw; FixedUpdate plays the spin over
    /// teleportAnimationDuration seconds, after any turn in progress.
    /// </summary>
    public void StartTeleportAnimation()
    {
        teleportStarted = Time.time;
        teleportStartEulerAngle = transform.eulerAngles.y;
        teleporting = true;
        teleportingHalfDone = false;
    }

    /// <summary>
    /// Fires only the trigger and the sound; the death meshes advance through nextFrame calls.
    /// </summary>
    public void StartDeath()
    {
        localAnimator.SetTrigger("Death");
        audio.clip = beeerrrrr;
        audio.Play();
        Debug.Log("DEATH");
    }
    /// <summary>
    /// Forwards to the manager; called by an animation event once the death clip has played.
    /// </summary>
    public void GameOver()
    {
        room25Manager.GameOver();
    }
}
