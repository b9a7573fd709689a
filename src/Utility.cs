using UnityEngine;

public class Utility {

	/// <summary>
	/// True on the frame that a press begins over the collider.
	/// </summary>
	public static bool isClicked_2D (Collider2D collider) {
		return Input.GetMouseButtonDown (0) && collider.OverlapPoint (Camera.main.ScreenToWorldPoint (Input.mousePosition));
	}
}
