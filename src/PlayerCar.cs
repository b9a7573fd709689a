/*
 * Handles the player car's pickups and crashes, using state held by the shared pathgenerator.
 * Coins add one to the stored cash, and shield pickups start a shield timed by pg.bar. While the
 * shield is on, hurdle colliders become triggers. A hurdle hit without the shield ends the run
 * through GameFail.
 */
using UnityEngine;

public class PlayerCar : MonoBehaviour {

	public pathgenerator pg;

	public bool shildOn;

	public GameObject SheildEffect;

	// Use this for initialization
	void Start () {
		
		pg.SetTrigger (shildOn);

	}

	void OnTriggerEnter(Collider other){

		if (other.gameObject.tag.Equals ("coin")) {

			other.gameObject.SetActive (false);

			// Moving the collected coin to the end of the list makes a different coin coins[0],
			// which is the one GenerateCoins places next.
			pg.coins.Remove (other.transform);

			pg.coins.Add (other.transform);

			PlayerPrefs.SetInt ("cash",PlayerPrefs.GetInt ("cash") + 1);

			Instantiate (pg.effect, other.transform.position, other.transform.rotation);

		}

		if (other.gameObject.tag.Equals ("sheild")) {

			other.gameObject.SetActive (false);

			Instantiate (pg.effect, other.transform.position, other.transform.rotation);

			TurnShieldOn ();

		}
	}

	public void TurnShieldOn(){

		shildOn = true;
		pg.SetTrigger (shildOn);
		SheildEffect.SetActive (shildOn);
		pg.bar.transform.parent.gameObject.SetActive (shildOn);
		pg.bar.fillAmount = 1f;

	}

	void OnCollisionEnter(Collision other){

		if (other.gameObject.tag.Equals ("hurdle")&&!shildOn) {

			other.gameObject.SetActive (false);

			pg.GameFail ();

		}

	}

	// Update is called once per frame
	void Update () {

		if (shildOn) {

			// A full bar drains in 500 frames, which is about 8.3 seconds at 60 frames per second.
			pg.bar.fillAmount -= 0.002f;

			if (pg.bar.fillAmount <= 0f) {

				shildOn = false;

				SheildEffect.SetActive (shildOn);

				pg.SetTrigger (shildOn);
				pg.bar.transform.parent.gameObject.SetActive (shildOn);
			}
		}
	}
}
