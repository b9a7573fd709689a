using UnityEngine;

public class newpathpathgenerator : MonoBehaviour {

	public pathgenerator pg;

	// Use this for initialization
	void Start () {

		if (pg == null) {

			pg = GameObject.FindObjectOfType<pathgenerator> ();

		}
	}

	/// <summary>
	/// Each exit moves the oldest road segment to the far end, four seconds later.
	/// </summary>
	void OnTriggerExit(Collider other){

		pg.NewPatch ();

	}

	// Update is called once per frame
	void Update () {

	}
}
