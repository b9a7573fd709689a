// Stand-in for the Unity engine (UnityEngine): no renderer, physics or editor, only the members
// that src/ and the start call, with the engine's part that the scripts rely on: the object tree,
// the frame loop with Start, Update, coroutines and Invoke, and PlayerPrefs kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString () { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion {
		public float x, y, z, w;
	}

	public class HeaderAttribute : Attribute { public HeaderAttribute (string header) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute (float height) { } }

	public class Object {
		public string name;

		public static T Instantiate<T> (T original) where T : Object {
			var g = original as GameObject ?? (original as Component).gameObject;
			var c = Copy (g, null);
			c.name += "(Clone)";
			return original is GameObject ? c as T : c.components [g.components.IndexOf (original as Component)] as T;
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			var c = Instantiate (original);
			var t = (c as GameObject ?? (c as Component).gameObject).transform;
			t.position = position;
			t.rotation = rotation;
			return c;
		}

		static GameObject Copy (GameObject g, Transform parent) {
			var c = new GameObject (g.name) { tag = g.tag, activeSelf = g.activeSelf };
			c.transform.parent = parent;
			c.transform.position = g.transform.position;
			c.transform.rotation = g.transform.rotation;
			foreach (var k in g.components.Skip (1)) {
				var n = (Component)k.MemberwiseClone ();
				n.gameObject = c;
				if (n is MonoBehaviour b) {
					b.started = false;
					b.routines = new List<MonoBehaviour.Routine> ();
				}
				c.components.Add (n);
			}
			foreach (var t in g.transform.children) Copy (t.gameObject, c.transform);
			return c;
		}

		/// <summary>
		/// Only a GameObject can be passed here, since anything else fails the cast. Unity's
		/// Destroy also accepts a component.
		/// </summary>
		public static void Destroy (Object obj) { Engine.dying.Add ((GameObject)obj); }

		public static T FindObjectOfType<T> () where T : Object {
			return Engine.Live ().Select (g => g.GetComponent<T> ()).FirstOrDefault (c => c != null);
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		public bool activeSelf { get; internal set; } = true;
		internal List<Component> components = new List<Component> ();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.roots.Add (transform);
		}

		internal bool live {
			get { return activeSelf && (transform.parent == null ? Engine.roots.Contains (transform) : transform.parent.gameObject.live); }
		}

		public void SetActive (bool value) {
			activeSelf = value;
			if (!value) foreach (var g in Engine.Tree (this, false)) foreach (var b in g.components.OfType<MonoBehaviour> ()) b.routines.Clear ();
		}

		public T AddComponent<T> () where T : Component {
			var c = (T)Activator.CreateInstance (typeof (T));
			c.gameObject = this;
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }

		public static GameObject Find (string name) { return Engine.Live ().FirstOrDefault (g => g.name == name); }

		/// <summary>
		/// A name that no behaviour declares is skipped silently here. Unity's default SendMessage
		/// logs an error when nothing receives the message.
		/// </summary>
		public void SendMessage (string methodName, object value) {
			foreach (var b in components.OfType<MonoBehaviour> ().ToList ()) Engine.Call (b, methodName, value);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion rotation;
		internal List<Transform> children = new List<Transform> ();
		Transform up;

		/// <summary>
		/// The world position here is the parent's position plus localPosition. Unity also applies
		/// the parents' rotation and scale.
		/// </summary>
		public Vector3 position {
			get { return up == null ? localPosition : up.position + localPosition; }
			set { localPosition = up == null ? value : value - up.position; }
		}

		public Transform parent {
			get { return up; }
			set {
				var p = position;
				(up == null ? Engine.roots : up.children).Remove (this);
				up = value;
				(up == null ? Engine.roots : up.children).Add (this);
				position = p;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int index) { return children [index]; }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Component {
		internal class Routine { public IEnumerator e; public double at; }
		internal bool started;
		internal List<Routine> routines = new List<Routine> ();

		public void StartCoroutine (IEnumerator routine) {
			var r = new Routine { e = routine };
			routines.Add (r);
			Step (r);
		}

		public void StopCoroutine (IEnumerator routine) { routines.RemoveAll (r => r.e == routine); }

		public void Invoke (string methodName, float time) { StartCoroutine (Later (methodName, time)); }

		IEnumerator Later (string methodName, float time) {
			yield return new WaitForSeconds (time);
			Engine.Call (this, methodName, null);
		}

		internal void Step (Routine r) {
			if (r.e.MoveNext ()) r.at = Engine.now + ((r.e.Current as WaitForSeconds)?.seconds ?? 0);
			else routines.Remove (r);
		}
	}

	/// <summary>
	/// The engine's frame loop, which the start drives one frame at a time.
	/// </summary>
	public static class Engine {
		internal static List<Transform> roots = new List<Transform> ();
		internal static List<GameObject> dying = new List<GameObject> ();
		internal static double now;

		internal static IEnumerable<GameObject> Tree (GameObject g, bool liveOnly) {
			if (liveOnly && !g.activeSelf) return Enumerable.Empty<GameObject> ();
			return new [] { g }.Concat (g.transform.children.ToList ().SelectMany (t => Tree (t.gameObject, liveOnly)));
		}

		internal static List<GameObject> Live () { return roots.ToList ().SelectMany (t => Tree (t.gameObject, true)).ToList (); }

		internal static object Call (MonoBehaviour b, string method, object arg) {
			var m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m?.Invoke (b, m.GetParameters ().Length == 0 ? null : new [] { arg });
		}

		internal static List<MonoBehaviour> Behaviours () { return Live ().SelectMany (g => g.components.OfType<MonoBehaviour> ()).ToList (); }

		public static void Frame (float length) {
			Time.deltaTime = length * Time.timeScale;
			now += Time.deltaTime;
			foreach (var b in Behaviours ()) {
				if (b.started || !b.gameObject.live) continue;
				b.started = true;
				if (Call (b, "Start", null) is IEnumerator e) b.StartCoroutine (e);
			}
			foreach (var b in Behaviours ()) if (b.started && b.gameObject.live) Call (b, "Update", null);
			foreach (var b in Behaviours ()) foreach (var r in b.routines.ToList ()) if (b.routines.Contains (r) && now >= r.at) b.Step (r);
			foreach (var g in dying) {
				g.SetActive (false);
				(g.transform.parent == null ? roots : g.transform.parent.children).Remove (g.transform);
			}
			dying.Clear ();
			Input.buttonDown = false;
			SceneManagement.SceneManager.EndFrame ();
		}
	}

	public static class Time {
		public static float deltaTime;
		public static float timeScale = 1f;
	}

	/// <summary>
	/// Keys live in memory for the process only, and only ints are kept. Unity's PlayerPrefs
	/// persist between runs.
	/// </summary>
	public static class PlayerPrefs {
		internal static SortedDictionary<string, int> keys = new SortedDictionary<string, int> ();
		public static bool HasKey (string key) { return keys.ContainsKey (key); }
		public static int GetInt (string key) { return keys.TryGetValue (key, out var v) ? v : 0; }
		public static void SetInt (string key, int value) { keys [key] = value; }
		public static void DeleteAll () { keys.Clear (); }
	}

	public static class Random {
		static System.Random random = new System.Random ();
		public static int Range (int min, int max) { return random.Next (min, max); }
		public static float Range (float min, float max) { return min + (max - min) * (float)random.NextDouble (); }
	}

	public static class Mathf {
		public static int CeilToInt (float f) { return (int)Math.Ceiling (f); }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine ("error: " + message); }
	}

	public static class Application {
		public static event Action quitting;
		public static void OpenURL (string url) { Console.WriteLine ("open " + url); }
		public static void Quit () {
			Console.WriteLine ("the game quits");
			quitting?.Invoke ();
		}
	}

	public static class AudioListener {
		public static float volume = 1f;
	}

	public static class RenderSettings {
		public static Material skybox;
	}

	public static class Input {
		public static Vector3 mousePosition;
		public static bool buttonDown;
		public static bool GetMouseButtonDown (int button) { return button == 0 && buttonDown; }
	}

	public class Camera : Component {
		public static Camera main {
			get { return Engine.Live ().Where (g => g.tag == "MainCamera").Select (g => g.GetComponent<Camera> ()).FirstOrDefault (c => c != null); }
		}
		/// <summary>
		/// Returns its input unchanged. Unity maps screen pixels through the camera's projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 position) { return position; }
	}

	public class Collider2D : Component {
		/// <summary>
		/// Tests a fixed 1-by-1 square around the position on x and y. Unity tests the collider's
		/// real shape.
		/// </summary>
		public bool OverlapPoint (Vector3 point) {
			var p = transform.position;
			return Math.Abs (point.x - p.x) <= 0.5f && Math.Abs (point.y - p.y) <= 0.5f;
		}
	}

	public class Collider : Component { }
	public class BoxCollider : Collider { public bool isTrigger; }
	public class Collision { public GameObject gameObject; }
	public class Animator : Component { }
	public class Material : Object { }
	public class Sprite : Object { }
}
