/*
 * Sends a click to the parent Room25Manager's Slide with x, y and direction.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
	public bool direction;
	public int x = -1, y = -1;

	void OnMouseUpAsButton(){
		Room25Manager room = GetComponentInParent<Room25Manager>();
		room.Slide(x, y, direction);
	}
}
