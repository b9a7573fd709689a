/*
 * Sets the car controller's top speed to 20 on start, then raises it by 10 every 30 seconds up to
 * 90 (20, 30 … 90 after seven steps), copying each value into speed.
 */
using UnityEngine;
using System.Collections;

public class AutoSettingSpeed : MonoBehaviour
{
	public float speed;
	RCC_CarControllerV3 rcc;

	void Start () {

		rcc = this.GetComponent<RCC_CarControllerV3> ();
		rcc.maxspeed = 20f;
		StartCoroutine (setSpeed ());

	}

	IEnumerator setSpeed()
	{
		yield return new WaitForSeconds (30f);

		if(rcc.maxspeed >= 90){
			
			rcc.maxspeed = 90f; 

		}

		else{

		rcc.maxspeed += 10f;

		}

		speed = rcc.maxspeed;

		StopCoroutine (setSpeed ());

		StartCoroutine (setSpeed ());

	}

	// Update is called once per frame
	void Update () {
		
	}
}
