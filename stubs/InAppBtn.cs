// Stand-in for the in-app billing bridge: there is no store here, so every purchase answers unpaid
// and grants nothing.
using UnityEngine;

public class InAppBtn : MonoBehaviour {

	public void PurchaseCall (string product) {
		Debug.Log ("purchase " + product + ": not paid");
	}
}
