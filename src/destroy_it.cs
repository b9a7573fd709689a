using UnityEngine;
using System.Collections;

/// <summary>
/// Destroys its own object two seconds after it starts.
/// </summary>
public class destroy_it : MonoBehaviour {

    // Use this for initialization
    IEnumerator Start () {

        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
