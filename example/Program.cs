// The start: does the engine's part for the scripts in src/. It builds each scene's objects,
// components and inspector values in code, registers the three scenes in build order, loads scene 0
// and runs frames, turning typed lines into the player's presses and the car's contacts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Main, Begin and the commands share the frame length and the quit flag. The scene builders below
/// fill each script's public fields in code, and nothing in a scene runs until a frame starts it.
/// </summary>
public static class Program {

	/// <summary>
	/// Every command advances whole frames of this length, and Engine.Frame scales each one by
	/// Time.timeScale. For example, "wait 1" is 60 frames.
	/// </summary>
	const float frame = 1f / 60f;
	/// <summary>
	/// Application.quitting sets this flag. Main checks it before reading each line, so once the
	/// game quits, any remaining input is ignored.
	/// </summary>
	static bool quit;

	public static void Main () {
		// Subscribes before Begin so that a quit during any frame, including the first, ends the
		// read loop.
		Application.quitting += () => quit = true;
		Begin ();
		string line;
		while (!quit && (line = Console.ReadLine ()) != null) Command (line);
	}

	/// <summary>
	/// Registers the scenes in build order, then loads scene 0 in a first frame.
	/// </summary>
	public static void Begin () {
		// Order matters: LoadScene(0) takes the first entry, and LoadScene(string) matches these
		// names exactly, including the capital in "Gameplay". A builder runs only when its scene
		// is loaded, at the end of a frame.
		SceneManager.buildOrder = new List<(string name, Action build)> { ("splash", Splash), ("menu", Menu), ("Gameplay", Gameplay) };
		// This only records the index. The frame below builds the splash objects at its end, so
		// their Start runs in the next frame.
		SceneManager.LoadScene (0);
		Engine.Frame (frame);
	}

	/// <summary>
	/// Runs one typed command; every command but state ends with at least one frame.
	/// </summary>
	public static void Command (string line) {
		// Splits on single spaces and ignores any word after the second. An empty line gives the
		// word "", which falls through to the usage message.
		var word = line.Trim ().Split (' ');
		var arg = word.Length > 1 ? word [1] : "";
		float seconds;
		if (word [0] == "wait" && float.TryParse (arg, out seconds)) {
			// Rounds seconds to frames, with at least one frame. For example, "wait 4.9" is 294
			// frames, and "wait 0" or a negative value is 1 frame. A value that does not parse
			// falls through to the usage message.
			for (int i = Math.Max (1, (int)Math.Round (seconds * 60)); i > 0; i--) Engine.Frame (frame);
			return;
		}
		if (word [0] == "click") {
			// Takes the first live behaviour, in tree order, whose own type declares a public
			// parameterless instance method with that name. Methods inherited from base classes
			// are not matched. The method is invoked at once, the way a UI button would call it,
			// and the frame after it lets the scene react.
			var hit = Engine.Behaviours ().Select (b => (b, method: b.GetType ().GetMethod (arg, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes))).FirstOrDefault (h => h.method != null);
			// A miss still runs the trailing frame.
			if (hit.method == null) Console.WriteLine ("nothing live has " + arg);
			else hit.method.Invoke (hit.b, null);
		} else if (word [0] == "tap") {
			var g = GameObject.Find (arg);
			if (g == null) Console.WriteLine ("nothing live is named " + arg);
			else {
				// The press lasts one frame, because Engine.Frame clears buttonDown at its end.
				// Utility.isClicked_2D sees it during that frame when the object's Collider2D
				// covers this position.
				Input.mousePosition = g.transform.position;
				Input.buttonDown = true;
			}
		} else if (word [0] == "meet" || word [0] == "leave") {
			Meet (word [0] == "leave", arg);
		} else if (word [0] == "state") {
			// State returns without a frame, so inspecting the game never advances time.
			State ();
			return;
		} else {
			// Unknown commands also skip the frame.
			Console.WriteLine ("usage: wait S | click METHOD | tap NAME | meet TAG | leave TAG | state");
			return;
		}
		// Click, tap, meet and leave each end with one frame, so Update and any due coroutines
		// react before the next command.
		Engine.Frame (frame);
	}

	/// <summary>
	/// The car runs into (or leaves) the first live object with the tag: triggers get OnTrigger
	/// messages, solid colliders OnCollisionEnter, on both sides.
	/// </summary>
	static void Meet (bool leave, string tag) {
		// Only a live car is found, so an inactive car is never used.
		var car = UnityEngine.Object.FindObjectOfType<RCC_CarControllerV3> ();
		// Takes the first live match in tree order. For example, "meet coin" picks the earliest
		// active coin.
		var other = Engine.Live ().FirstOrDefault (g => g.tag == tag);
		if (car == null || other == null) {
			Console.WriteLine ("no car or nothing live tagged " + tag);
		} else if (leave || other.GetComponent<BoxCollider> ().isTrigger) {
			var message = leave ? "OnTriggerExit" : "OnTriggerEnter";
			// Each side receives the other's collider, so both scripts react. The car's collider
			// is the BoxCollider added in Gameplay.
			car.gameObject.SendMessage (message, other.GetComponent<Collider> ());
			other.SendMessage (message, car.GetComponent<Collider> ());
		} else {
			car.gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = other });
			other.SendMessage ("OnCollisionEnter", new Collision { gameObject = car.gameObject });
		}
	}

	static void State () {
		// The skybox shows as empty when none is set.
		Console.WriteLine (SceneManager.GetActiveScene ().name + " timeScale=" + Time.timeScale + " volume=" + AudioListener.volume + " skybox=" + RenderSettings.skybox?.name);
		// PlayerPrefs keys print in sorted order because the store is a SortedDictionary.
		Console.WriteLine (string.Join (" ", PlayerPrefs.keys.Select (k => k.Key + "=" + k.Value)));
		foreach (var g in Engine.Live ()) {
			var t = g.GetComponent<Text> ();
			var i = g.GetComponent<Image> ();
			var c = g.GetComponent<BoxCollider> ();
			var r = g.GetComponent<RCC_CarControllerV3> ();
			Console.WriteLine ("  " + g.name + " " + g.transform.position
				+ (t == null ? "" : " text=" + t.text)
				+ (i == null ? "" : " sprite=" + i.sprite?.name + " fill=" + i.fillAmount)
				+ (c == null ? "" : " trigger=" + c.isTrigger)
				+ (r == null ? "" : " speed=" + r.speed + " maxspeed=" + r.maxspeed));
		}
	}

	/// <summary>
	/// The GameObject constructor registers the object as a root, and setting the parent moves it
	/// under that parent. An inactive object hides itself and all its descendants from Find, Live
	/// and the frame loop.
	/// </summary>
	static GameObject Make (string name, Transform parent = null, bool active = true) {
		var g = new GameObject (name);
		g.transform.parent = parent;
		g.SetActive (active);
		return g;
	}

	static T Add<T> (string name, Transform parent = null) where T : Component {
		return Make (name, parent).AddComponent<T> ();
	}

	/// <summary>
	/// The position is set after parenting, so it is relative to the parent. For example, a hurdle
	/// at local x 40 under a segment copied to x 100 sits at world x 140.
	/// </summary>
	static GameObject Box (string name, string tag, bool trigger, Transform parent, Vector3 position) {
		var g = Make (name, parent);
		g.tag = tag;
		g.transform.localPosition = position;
		g.AddComponent<BoxCollider> ().isTrigger = trigger;
		return g;
	}

	static void Splash () {
		Add<loadmenu> ("Splash");
	}

	static void Menu () {
		// The MainCamera tag lets Camera.main find this camera, which Utility.isClicked_2D needs.
		Add<Camera> ("Main Camera").gameObject.tag = "MainCamera";
		var ui = Add<UiController> ("UiController");
		ui.MenuPanel = Make ("MenuPanel");
		ui.Coins = Add<Text> ("Coins", ui.MenuPanel.transform);
		// Only MenuPanel starts active. The tests read the other panels' visibility to check
		// navigation.
		ui.SettingPanel = Make ("SettingPanel", null, false);
		ui.ExitPanel = Make ("ExitPanel", null, false);
		ui.CarPanel = Make ("CarPanel", null, false);
		ui.Loading = Make ("Loading", null, false);
		var panel = ui.CarPanel.transform;
		ui.coin_ = Add<Text> ("coin_", panel);
		ui.Buy_Btn = Make ("Buy_Btn", panel);
		ui.Next = Make ("Next", panel);
		ui.cash = Add<Text> ("cash", Make ("Price", panel).transform);
		ui.Sound = Add<Image> ("Sound", ui.SettingPanel.transform);
		ui.Music = Add<Image> ("Music", ui.SettingPanel.transform);
		ui.m_off = new Sprite { name = "m_off" };
		ui.m_on = new Sprite { name = "m_on" };
		ui.s_off = new Sprite { name = "s_off" };
		ui.s_on = new Sprite { name = "s_on" };
		// CarParents starts inactive, so Car0 to Car2 beneath it are not live until it is
		// activated.
		ui.CarParents = Make ("CarParents", null, false);
		ui.CarParent = Make ("CarParent", ui.CarParents.transform).transform;
		ui.CamPointsParent = Make ("CamPointsParent").transform;
		for (int i = 0; i < 3; i++) {
			Make ("Car" + i, ui.CarParent);
			Make ("CamPoint" + i, ui.CamPointsParent);
		}
		ui.cars = new List<Transform> ();
		ui.CamPoints = new List<Transform> ();
		// Prices are indexed by car: car 0 costs 0, car 1 costs 50 and car 2 costs 100.
		ui.CarPrice = new [] { 0, 50, 100 };
		Add<InAppBtn> ("OpenIAB");
		// The buttons sit 4 apart on x, more than OverlapPoint's half-width of 0.5, so a tap on
		// one never covers the other.
		StoreButton ("PremiumPack", 2, -2f);
		StoreButton ("BuyPro", 5, 2f);
	}

	static void StoreButton (string name, int inappNumber, float x) {
		var b = Add<InAppPurchased> (name);
		b.inappNumber = inappNumber;
		b.transform.position = new Vector3 (x, 0f, 0f);
		// The Collider2D is what makes the button tappable.
		b.gameObject.AddComponent<Collider2D> ();
		b.gameObject.AddComponent<Animator> ();
	}

	static void Gameplay () {
		var pg = Add<pathgenerator> ("pathgenerator");
		pg.PausePanel = Make ("PausePanel", null, false);
		pg.CompPanel = Make ("CompPanel", null, false);
		pg.FailPanel = Make ("FailPanel", null, false);
		pg.CrashPanel = Make ("CrashPanel", null, false);
		pg.sheildBtn = Make ("sheildBtn", null, false);
		pg.Coins = Add<Text> ("Coins");
		pg.Distance_ = Add<Text> ("Distance_");
		pg.HighScore = Add<Text> ("HighScore");
		pg.HighScore_heading = Add<Text> ("HighScore_heading");
		pg.coins_text = Add<Text> ("coins_text");
		pg.bar = Add<Image> ("bar", Make ("ShieldBar", null, false).transform);
		// Each array is indexed by theme 0 to 2. A theme's skybox name is "Sky" followed by its
		// index, and the tests read the theme back from that digit.
		pg.numberOfObjects = 3;
		pg.prefabwise_x_distance = new [] { 100f, 120f, 110f };
		pg.skybox = new Material [3];
		pg.StartPoint = new Transform [3];
		pg.prefab = new Transform [3];
		// The start point, hurdles and road end of theme i all share z[i].
		float[] z = { 313f, 372f, 357f };
		// The inactive Prefabs root keeps the segment templates and the effect out of the frame
		// loop. Instantiate copies each one as a root with its own active flag, which makes the
		// copy live.
		var prefabs = Make ("Prefabs", null, false).transform;
		for (int i = 0; i < 3; i++) {
			pg.skybox [i] = new Material { name = "Sky" + i };
			pg.StartPoint [i] = Make ("Start" + i).transform;
			pg.StartPoint [i].position = new Vector3 (0f, 0f, z [i]);
			pg.prefab [i] = Make ("Road" + i, prefabs).transform;
			var hurdles = Make ("Hurdles", pg.prefab [i]).transform;
			Box ("Hurdle", "hurdle", false, hurdles, new Vector3 (40f, 0f, z [i]));
			Box ("Hurdle", "hurdle", false, hurdles, new Vector3 (70f, 0f, z [i]));
			// A trigger at the segment's far end, at x equal to its spacing. Its "road" tag is the
			// target of "leave road".
			Box ("RoadEnd", "road", true, pg.prefab [i], new Vector3 (pg.prefabwise_x_distance [i], 0f, z [i])).AddComponent<newpathpathgenerator> ();
		}
		pg.effect = Make ("Effect", prefabs);
		pg.effect.AddComponent<destroy_it> ();
		pg.CoinsParent = Make ("CoinsParent").transform;
		pg.coins = new List<Transform> ();
		// Three coins start inactive.
		for (int i = 0; i < 3; i++) Box ("Coin" + i, "coin", true, pg.CoinsParent, new Vector3 ()).SetActive (false);
		pg.sheild = Box ("sheild", "sheild", true, null, new Vector3 ()).transform;
		pg.sheild.gameObject.SetActive (false);
		pg.CarParent = Make ("CarParent").transform;
		pg.PlayerCar = new List<Transform> ();
		// All three cars start inactive. Each gets a BoxCollider so that Meet has a collider to
		// pass to the other side.
		for (int i = 0; i < 3; i++) {
			var car = Make ("Car" + i, pg.CarParent, false);
			car.AddComponent<RCC_CarControllerV3> ();
			car.AddComponent<AutoSettingSpeed> ();
			car.AddComponent<BoxCollider> ();
			var player = car.AddComponent<PlayerCar> ();
			player.pg = pg;
			player.SheildEffect = Make ("SheildEffect", car.transform, false);
		}
	}
}
