/*
 * Starts an in-app purchase when this object's 2D collider is clicked, taking the product from
 * inappNumber and sending it to the InAppBtn on the object named OpenIAB.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class InAppPurchased : MonoBehaviour {

	public int inappNumber;
	/// <summary>
	/// Static, so a click on any instance blocks all instances until Clicked clears it.
	/// </summary>
	static bool clicked= false;
	Animator anim;
	public Camera camera;
	
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator> ();
	}
	
	// Update is called once per frame
	void Update () {

		if (Utility.isClicked_2D (GetComponent<Collider2D> ()) && !clicked) {
			clicked = true;
			// Only values 2 and 5 request a purchase; other values just set the flag.
			switch (inappNumber) {
			case 0:
				break;
			case 1:
				break;
			case 2:
				GameObject.Find("OpenIAB").GetComponent<InAppBtn>().PurchaseCall("thispremium_pack");
				break;
			case 3:
				break;
			case 4:
				break;
			case 5:
				GameObject.Find("OpenIAB").GetComponent<InAppBtn>().PurchaseCall("thisbuy_pro");
				break;
			}
		}
		
	}
	/// <summary>
	/// Clears the shared flag, then requests the same purchase as Update for this inappNumber.
	/// </summary>
	void Clicked(){
		clicked = false;
		switch (inappNumber) {
		case 0:
			break;
		case 1:
			break;
		case 2:
			GameObject.Find("OpenIAB").GetComponent<InAppBtn>().PurchaseCall("thispremium_pack");
			break;
		case 3:
			break;
		case 4:
			break;
		case 5:
			GameObject.Find("OpenIAB").GetComponent<InAppBtn>().PurchaseCall("thisbuy_pro");
			break;
		}
	}
}
