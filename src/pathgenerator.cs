/*
 * Runs one gameplay session. It picks one of three themes at random, places the car chosen in the
 * menu at that theme's start point, and lays out numberOfObjects road segments in a row along x.
 * Whenever NewPatch is called, it moves the rearmost segment ahead of the rest. Repeating
 * coroutines respawn a coin every 7 seconds and a shield pickup every 25 seconds, just ahead of
 * the car. PlayerCar calls SetTrigger and GameFail, and uses bar, coins and effect. Distance
 * accumulates from the car's speed and becomes the high score when the run ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class pathgenerator : MonoBehaviour {

	[Header("UI Data")]
	[Space(10)]

	public GameObject PausePanel;
	public GameObject CompPanel, FailPanel,CrashPanel;
	public Text Coins,Distance_,HighScore,HighScore_heading,coins_text;
	public Image bar;
	public GameObject sheildBtn;
	/// <summary>
	/// Remembers which rewarded ad was requested, so OnRewards knows whether to revive the car or
	/// grant a shield.
	/// </summary>
	private string option = string.Empty;

	[Header("Path Data")]
	[Space(10)]

	public Transform[] prefab;
	public Transform[] prefab_hurdle;
	public int numberOfObjects;
	public float[] prefabwise_x_distance;
	public Transform[] StartPoint;
	public float x;

	public Vector3 startPosition;
	int num;
	Vector3 nextPosition;
	Queue<Transform> objectQueue;
	public Transform CoinsParent;
	public List<Transform> coins;
	public Transform sheild;
	public Material[] skybox;
	public GameObject effect;

	/// <summary>
	/// The z bounds for coin and shield spawns, chosen per theme in Start.
	/// </summary>
	public float coin_x_0,coin_x_1;

	[Header("Car Data")]
	[Space(10)]

	public Transform CarParent;
	public List<Transform> PlayerCar;
	public RCC_CarControllerV3 cur_car;
	float distance;
	bool starttimer;

	// Use this for initialization
	void Start () {
		
		if (!PlayerPrefs.HasKey ("highscore")) {
		
			PlayerPrefs.SetInt ("highscore", 0);}

		for (int i = 0; i < CarParent.childCount; i++) {
			
			PlayerCar.Add (CarParent.GetChild (i));
		}

		for (int i = 0; i < CoinsParent.childCount; i++) {

			coins.Add (CoinsParent.GetChild (i));
		}

		// The integer Range excludes its maximum, so bg is 0, 1 or 2. Because bg indexes skybox,
		// StartPoint, prefab and prefabwise_x_distance, each of these needs at least three
		// entries.
		int bg = UnityEngine.Random.Range (0, 3);
		RenderSettings.skybox = skybox [bg];

		if (bg == 0) {
		
			coin_x_0 = 320f;
			coin_x_1 = 307f;
		} else if (bg == 1) {
		
			coin_x_0 = 380f;
			coin_x_1 = 365f;
		} else {
		
			coin_x_0 = 347.5f;
			coin_x_1 = 366.5f;
		}

		objectQueue = new Queue<Transform>(numberOfObjects);

		// Replaced here: slot i holds the first child of segment i, and SetTrigger toggles that
		// child's own children.
		prefab_hurdle = new Transform[numberOfObjects];

		nextPosition = startPosition;

		// The index chosen in the menu scene is used here as a child index under CarParent.
		cur_car = PlayerCar[UiController.selectedCar].GetComponent<RCC_CarControllerV3>();
		cur_car.gameObject.SetActive(true);
		cur_car.transform.position = StartPoint[bg].position;
		cur_car.transform.rotation = StartPoint[bg].rotation;

		x = prefabwise_x_distance [bg];

		cur_car.spawn = StartPoint [bg];

		// For example, with startPosition x 0, spacing 50 and 4 objects, segments sit at 0, 50,
		// 100 and 150, and nextPosition ends at 200.
		for (int i = 0; i < numberOfObjects; i++) {
			
			Transform go = Instantiate (prefab[bg]);
			go.localPosition = nextPosition;
			nextPosition.x += x;
			objectQueue.Enqueue (go);

			prefab_hurdle [i] = go.GetChild (0);
		}

		StartCoroutine (GenerateCoins());

		StartCoroutine (GenerateShield());

		StartCoroutine (showBtn());

		// Solid colliders let PlayerCar's OnCollisionEnter detect hurdle hits, while triggers,
		// used when the shield is on, let the car pass through.
		SetTrigger (false);
	}

	IEnumerator showBtn(){
		
		sheildBtn.SetActive (true);
		// The shield ad button is offered only during the first 4 seconds of the run.
		yield return new WaitForSeconds (4f);
		sheildBtn.SetActive (false);

		StopCoroutine (showBtn ());

	}

	/// <summary>
	/// Every child of each hurdle holder needs a BoxCollider for the GetComponent call to find.
	/// </summary>
	public void SetTrigger(bool value){

		for (int i = 0; i < prefab_hurdle.Length; i++) {

			for (int j = 0; j < prefab_hurdle [i].childCount; j++) {

				prefab_hurdle [i].GetChild (j).GetComponent<BoxCollider> ().isTrigger = value;

			}

		}

	}

	IEnumerator newPatch ()
	{
		// After 4 seconds the oldest segment jumps ahead. With nextPosition at 200 and spacing 50,
		// it lands at 200 and nextPosition becomes 250.
		yield return new WaitForSeconds (4f);
		Transform go = objectQueue.Dequeue ();
		go.localPosition = nextPosition;
		nextPosition.x += x;
		objectQueue.Enqueue (go);

		StopCoroutine (newPatch ());

	}

	public void NewPatch(){

		StartCoroutine (newPatch ());

	}

	// Update is called once per frame
	void Update () {

		// Integrates speed over scaled frame time, so a speed of 30 held for 2 seconds adds 60.
		distance += cur_car.speed * Time.deltaTime;

		Distance_.text = Mathf.CeilToInt (distance).ToString ();

		Coins.text = PlayerPrefs.GetInt ("cash").ToString ();

	}

	void SetHighScore(){

		// Compares the rounded-up distance, so 123.2 counts as 124.
		if (PlayerPrefs.GetInt ("highscore") < Mathf.CeilToInt (distance)) {
		
			PlayerPrefs.SetInt ("highscore", Mathf.CeilToInt (distance));

		}

			HighScore_heading.text = PlayerPrefs.GetInt ("highscore").ToString ();
			HighScore.text = Mathf.CeilToInt (distance).ToString ();
			coins_text.text = PlayerPrefs.GetInt("cash").ToString();

	}

	public void Pause(){

		// A timeScale of 0 stops deltaTime-based distance and halts WaitForSeconds coroutines
		// until Resume.
		Time.timeScale = 0;

		PausePanel.SetActive (true);

	}

	public void Resume(){

		Time.timeScale = 1;

		PausePanel.SetActive (false);

	}

	public void Home(){

		Time.timeScale = 1f;

		SceneManager.LoadScene ("menu");

	}

	public void Replay(){

		Time.timeScale = 1f;

		SceneManager.LoadScene (SceneManager.GetActiveScene().name);

	}

	public void GameComp(){
		
		Time.timeScale = 1f;

		SetHighScore ();

		CompPanel.SetActive (true);

	}

	/// <summary>
	/// Hides the car and shows the crash panel. After 4 seconds Fail shows the fail panel, unless a
	/// revive cleared starttimer first.
	/// </summary>
	public void GameFail(){
		
		cur_car.gameObject.SetActive(false);
		CrashPanel.SetActive (true);
		StartCoroutine (Fail ());
		starttimer = true;
	}

	IEnumerator Fail(){
		
		yield return new WaitForSeconds (4f);

		// A false starttimer means result_1 revived the car during the wait, so the fail panel is
		// skipped.
		if (starttimer) {
		
			ShowFailPanel ();
		}
		StopCoroutine (Fail ());
	}

	void ShowFailPanel(){


		// Freezes the game, and OnRewards restores timeScale when an ad finishes.
		Time.timeScale = 0;

		CrashPanel.SetActive (false);
		starttimer = false;
		SetHighScore ();

		FailPanel.SetActive (true);

		StopCoroutine (Fail ());
	}

	IEnumerator GenerateCoins(){

		// Only coins[0] is placed. PlayerCar moves a collected coin to the end of the list, so the
		// next cycle uses another coin.
		coins[0].gameObject.SetActive (true);

		// Placed 20 units ahead of the car on x, at a random z within the theme's bounds.
		coins[0].position = new Vector3(cur_car.transform.position.x+20f, cur_car.transform.position.y,UnityEngine.Random.Range(coin_x_0,coin_x_1));

		yield return new WaitForSeconds (7f);

		StopCoroutine (GenerateCoins ());

		// Starting a fresh instance repeats the cycle every 7 seconds.
		StartCoroutine (GenerateCoins ());

	}

	public void VideotoShield(){
		option = "safeguard";
		if (Advertisement.IsReady ("rewardedVideo")) {
			var options = new ShowOptions {resultCallback = OnRewards }; Advertisement.Show ("rewardedVideo",options);
		}
		else{
			Debug.Log ("Rewarded Ad not Avaliable");
		}
	}

	public void VideotoResume(){
		option = "resume";
		if (Advertisement.IsReady ("rewardedVideo")) {
			var options = new ShowOptions {resultCallback = OnRewards }; Advertisement.Show ("rewardedVideo",options);
		}
		else{
			Debug.Log ("Rewarded Ad not Avaliable");
		}
	}
	/// <summary>
	/// Only a Finished result acts. It dispatches on option: "resume" revives the car and
	/// "safeguard" grants a shield.
	/// </summary>
	public void OnRewards(ShowResult result){
		switch(result){
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			Time.timeScale = 1;
			switch(option){
			case "resume": 
				result_1 ();
				break;
			case "safeguard":
				Ressult();
				break;
			}
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}

	}

	public void result_1(){
		Debug.Log ("Here in result_1");
		Time.timeScale = 1f;
			// Clearing starttimer stops a pending Fail wait from showing the fail panel. The
			// shield turned on below lets the revived car pass nearby hurdles.
			starttimer = false;
			cur_car.gameObject.SetActive(true);
			CrashPanel.SetActive (false);
			FailPanel.SetActive(false);
			cur_car.GetComponent<PlayerCar>().TurnShieldOn();
			cur_car.ResetCar();
	}
	public void Ressult(){

		cur_car.GetComponent<PlayerCar>().TurnShieldOn();
	}

	IEnumerator GenerateShield()
	{
		// The first shield appears 25 seconds into the run, and each restart waits another 25
		// seconds.
		yield return new WaitForSeconds (25f);
		sheild.gameObject.SetActive (true);

		sheild.position = new Vector3(cur_car.transform.position.x+20f, cur_car.transform.position.y,UnityEngine.Random.Range(coin_x_0,coin_x_1));

		StopCoroutine (GenerateShield ());

		StartCoroutine (GenerateShield ());

	}
}
