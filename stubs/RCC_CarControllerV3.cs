// Stand-in for the car controller asset (RCC_CarControllerV3): no physics; the car runs at full
// throttle, at its top speed, along +x.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour {

	public float speed, maxspeed;
	public Transform spawn;

	void Update () {
		speed = maxspeed;
		transform.position += new Vector3 (speed * Time.deltaTime, 0f, 0f);
	}

	/// <summary>
	/// Sets the car back on its wheels, facing the spawn point's way, at a standstill.
	/// </summary>
	public void ResetCar () {
		transform.rotation = spawn.rotation;
		speed = 0f;
	}
}
