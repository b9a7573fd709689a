using UnityEngine;

/// <summary>
/// The live T in the scene, else a new GameObject named after T with T added; kept once found.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {

	static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<T> ();
			}
			if (instance == null) {
				instance = new GameObject (typeof (T).Name).AddComponent<T> ();
			}
			return instance;
		}
	}
}
