/*
 * Level data set in the Inspector: the player's start cell, plus a type and an orientation for
 * each of 25 faces.
 */
using UnityEngine;

public class LevelDefinition : MonoBehaviour {
	public int initialPlayerPositionX = 0, initialPlayerPositionY = 0;
	public FaceRenderer.FaceType[] facesType = new FaceRenderer.FaceType[25];
	public FaceRenderer.FaceOrientation[] facesOrientation = new FaceRenderer.FaceOrientation[25];
}
