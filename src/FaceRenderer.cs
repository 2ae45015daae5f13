/*
 * Shows one board tile and answers game rules about it. SetFaceType picks a mesh array, for some
 * types a B variant half the time, and Update loops it at meshFrameRate; SetOrientation turns the
 * Model child. HasObstacle and LazerHit combine type and orientation. While the face is clickable,
 * clicks reach the parent Room25Manager with the coordinates from SetFaceCoordinates.
 */
using UnityEngine;

public class FaceRenderer : MonoBehaviour {

    public enum FaceType
	{
		/// <summary>
		/// In HasObstacle, BUCO and LAZER block every side and the CESPUGLIO kinds block some; only
		/// LAZER shows the Lazer child and counts for LazerHit.
		/// </summary>
		PRATO, BUCO, ARRIVO, CESPUGLIO, CESPUGLIO_L, CESPUGLIO_P, LAZER, TELETRASPORTO
	}

	public enum FaceOrientation
	{
		NORTH, EAST, SOUTH, WEST
	}

	public enum Side
	{
		NORTH, EAST, SOUTH, WEST
	}


	public Mesh[] meshPrato;
    /// <summary>
    /// The B arrays are alternatives that SetFaceType picks half the time; ARRIVO, LAZER and
    /// TELETRASPORTO have none.
    /// </summary>
    public Mesh[] meshPratoB;
	public Mesh[] meshBuco;
    public Mesh[] meshBucoB;
	public Mesh[] meshArrivo;
	public Mesh[] meshCespuglio;
    public Mesh[] meshCespuglioB;
    public Mesh[] meshCespuglioL;
    public Mesh[] meshCespuglioLB;
    public Mesh[] meshCespuglioP;
    public Mesh[] meshCespuglioPB;
    public Mesh[] meshLazer;
    public Mesh[] meshTeletrasporto;

	public int meshFrameRate = 5;

    private FaceType type;
	private FaceOrientation orientation;
	private MeshFilter meshFilter;
	private Mesh[] currentMesh;
	private int currentMeshIndex = 0;
	private float currentMeshLastTime = 0;
	private bool clickable = false;
	private bool hover = false;
    private Transform lights;
	private Transform cornice;
	private Transform freccine;
	private int faceX;
	private int faceY;

	/// <summary>
	/// Needs the Cornice child, the Freccine child with its four arrow children, and the Model
	/// child; the arrows start off and the model stays hidden until SetFaceType sets a mesh.
	/// </summary>
	void Awake() {
		cornice = transform.FindChild ("Cornice");
		cornice.gameObject.SetActive(false);

        freccine = transform.FindChild("Freccine");
        freccine.gameObject.SetActive(true);
        SetFreccineAllDisabled();

        meshFilter = transform.FindChild ("Model").GetComponentInChildren<MeshFilter> ();
		meshFilter.gameObject.SetActive (false);
	}

	public void SetFaceType(FaceType t){
		type = t;
		// A last time of 0 means that, once the game has run longer than one frame interval, the
		// next Update moves on to index 1 straight away.
		currentMeshIndex = 0;
		currentMeshLastTime = 0;


        Transform lazer = transform.FindChild("Model").FindChild("Lazer");
        lazer.gameObject.SetActive(false);

		switch (t) {
		case FaceType.PRATO:
				currentMesh = Random.value > 0.5f? meshPratoB : meshPrato;
				break;
		case FaceType.BUCO:
				currentMesh = Random.value > 0.5f ? meshBucoB : meshBuco;
				break;
		case FaceType.ARRIVO:
				currentMesh = meshArrivo;
				break;
		case FaceType.CESPUGLIO:
                currentMesh = Random.value > 0.5f ? meshCespuglioB : meshCespuglio;
                break;
		case FaceType.CESPUGLIO_L:
                currentMesh = Random.value > 0.5f ? meshCespuglioLB : meshCespuglioL;
                break;
		case FaceType.CESPUGLIO_P:
                currentMesh = Random.value > 0.5f ? meshCespuglioPB : meshCespuglioP;
                break;
		case FaceType.LAZER:
				currentMesh = meshLazer;
                lazer.gameObject.SetActive(true);
                break;
		case FaceType.TELETRASPORTO:
				currentMesh = meshTeletrasporto;
				break;
		default:
				currentMesh = null;
				break;
		}

        fixLazerOrientation();

		if (currentMesh != null) {
			meshFilter.mesh = currentMesh [0];
			meshFilter.gameObject.SetActive (true);
		}
	}

    public FaceType GetFaceType()
    {
        return type;
    }

	public void SetOrientation(FaceOrientation o){
		orientation = o;
		// Rotate is relative, so calls add up: NORTH then EAST leaves the Model at 90°, and EAST
		// twice leaves it at 180°.
		transform.FindChild ("Model").Rotate(Vector3.up, GetAngleForOrientation ());

        fixLazerOrientation();
    }

	public void SetClickable(bool c){
		clickable = c;
	}

	public void SetFaceCoordinates(int x, int y){
		faceX = x;
		faceY = y;
	}

	public void SetFreccineActive(Side s, bool active){
		switch (s) {
		case Side.NORTH:
			freccine.FindChild ("FreccinaN").gameObject.SetActive (active);
			break;
		case Side.SOUTH:
			freccine.FindChild ("FreccinaS").gameObject.SetActive (active);
			break;
		case Side.WEST:
			freccine.FindChild ("FreccinaW").gameObject.SetActive (active);
			break;
		case Side.EAST:
			freccine.FindChild ("FreccinaE").gameObject.SetActive (active);
			break;
		}
	}

	public void SetFreccineAllDisabled(){
		SetFreccineActive (Side.NORTH, false);
		SetFreccineActive (Side.WEST, false);
		SetFreccineActive (Side.EAST, false);
		SetFreccineActive (Side.SOUTH, false);
	}

	// Usare la rappresentazione in canonica
	public bool HasObstacle(Side side){
		// The side is first mapped into the face's unrotated frame: a CESPUGLIO oriented EAST,
		// asked about NORTH, checks WEST and blocks. Types without a case block nothing.
		Side canonicalSide = GetSideAsIfOrientationIsNorth (side);
		switch (type) {
		case FaceType.BUCO:
				return true;
		case FaceType.CESPUGLIO:
				return canonicalSide == Side.WEST;
		case FaceType.CESPUGLIO_L:
				return canonicalSide == Side.WEST || canonicalSide == Side.NORTH;
		case FaceType.CESPUGLIO_P:
				return canonicalSide == Side.WEST || canonicalSide == Side.EAST;
		case FaceType.LAZER:
				return true;
		}
		return false;
	}

	/// <summary>
	/// A LAZER face oriented NORTH at 2,1 hits a player at 2,3 but not at 2,0; the inequalities are
	/// strict, so its own cell never counts.
	/// </summary>
	public bool LazerHit(int playerPosX, int playerPosY){
		
		if (type != FaceType.LAZER)
			return false;

		switch (orientation) {
		case FaceOrientation.NORTH:
			return playerPosX == faceX && playerPosY > faceY;
		case FaceOrientation.SOUTH:
			return playerPosX == faceX && playerPosY < faceY;
		case FaceOrientation.EAST:
			return playerPosY == faceY && playerPosX > faceX;
		case FaceOrientation.WEST:
			return playerPosY == faceY && playerPosX < faceX;
		default:
			return false;
		}
	}

	// Update is called once per frame
	void Update () {

		// SetFaceType resets the mesh index, so a shorter mesh array still starts at 0.
		if (currentMesh != null && Time.time - currentMeshLastTime > (1f / meshFrameRate)) {
			// With 4 meshes at rate 5, each frame shows for about 0.2 s, making a 0.8 s loop.
			currentMeshIndex = (currentMeshIndex + 1) % (currentMesh.Length);
			currentMeshLastTime = Time.time;

			meshFilter.mesh = currentMesh [currentMeshIndex];
		}

		// The Cornice shows only while the face is clickable and hovered, so clearing clickable
		// hides it on the next frame.
		if (clickable) 
			cornice.gameObject.SetActive (hover);
		else
			cornice.gameObject.SetActive (false);
	}


	void OnMouseUpAsButton(){
		if(clickable)
			GetComponentInParent<Room25Manager>().OnFaceClick(faceX, faceY);
	}
		
	void OnMouseEnter()
	{	
        hover = true;
	}

	void OnMouseExit()
	{
        hover = false;
    }

    protected void fixLazerOrientation()
    {
        // Runs at the end of both SetFaceType and SetOrientation, so the mirror for SOUTH and EAST
        // applies whichever of the two is called last.
        if (type == FaceType.LAZER)
        {
            if (orientation == FaceOrientation.SOUTH || orientation == FaceOrientation.EAST)
                transform.FindChild("Model").localScale = new Vector3(-1, 1, 1);
        }
    }

	protected float GetAngleForOrientation(){
		switch (orientation) {
		case FaceOrientation.NORTH:
			return 0f;
		case FaceOrientation.EAST:
			return 90f;
		case FaceOrientation.SOUTH:
			return 180f;
		case FaceOrientation.WEST:
			return 270f;
		default:
			return 0f;
		}
	}

	/// <summary>
	/// Undoes the face's rotation: EAST maps NORTH to WEST and EAST to NORTH, SOUTH swaps
	/// opposites, WEST maps NORTH to EAST, and NORTH keeps the side.
	/// </summary>
	protected Side GetSideAsIfOrientationIsNorth(Side f){
		if (orientation == FaceOrientation.SOUTH) {
			if (f == Side.NORTH)
				return Side.SOUTH;
			if (f == Side.SOUTH)
				return Side.NORTH;
			if (f == Side.WEST)
				return Side.EAST;
			if (f == Side.EAST)
				return Side.WEST;
		} else if (orientation == FaceOrientation.EAST) {
			if (f == Side.NORTH)
				return Side.WEST;
			if (f == Side.SOUTH)
				return Side.EAST;
			if (f == Side.WEST)
				return Side.SOUTH;
			if (f == Side.EAST)
				return Side.NORTH;
		} else if (orientation == FaceOrientation.WEST){
			if (f == Side.NORTH)
				return Side.EAST;
			if (f == Side.SOUTH)
				return Side.WEST;
			if (f == Side.WEST)
				return Side.NORTH;
			if (f == Side.EAST)
				return Side.SOUTH;
		}

		return f;
	}
}
