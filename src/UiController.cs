/*
 * Drives the main menu: the settings and exit panels, the sound and music toggles, the coin
 * labels, and a car selector that cycles through CarParent's children. Owned cars lead to the
 * Gameplay scene, and unowned ones can be bought with stored cash. State persists in PlayerPrefs:
 * "cash", a "car_N" flag per car (1 means owned), and "music"/"sound" flags (1 on, 0 off). Start
 * seeds any missing keys so that car 0 is owned and both audio flags are on. A finished rewarded
 * ad adds 50 coins through OnRewards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class UiController : MonoBehaviour {

	[Header("Menu Data")]
	[Space(10)]

	public GameObject SettingPanel;
	public GameObject ExitPanel,MenuPanel,CarPanel,CarParents,Loading;
	public Text Coins;
	public Image Sound,Music;
	public Sprite m_off,m_on,s_off,s_on;

	[Header("Car Data")]
	[Space(10)]

	public Transform CarParent;
	public List<Transform> cars;
	public Transform CamPointsParent;
	public List<Transform> CamPoints;
	public Transform Camera;
	public int[] CarPrice;
	public GameObject Buy_Btn;
	public GameObject Next;
	public Text cash,coin_;
	/// <summary>
	/// Index of the car shown in the selector, shared by Left, Right, Show_Car, Buy and Next_btn.
	/// </summary>
	int num;

	/// <summary>
	/// Static so the Gameplay scene's pathgenerator can read the chosen index after the scene load.
	/// </summary>
	public static int selectedCar = 0;

	float timer;

	bool car_panel;
	float time_2_reach = 3.0f;

	void Start () {

		if (!PlayerPrefs.HasKey ("car_0")) {
		
			PlayerPrefs.SetInt ("car_0", 1);
		}

		if (!PlayerPrefs.HasKey ("cash")) {
		
			PlayerPrefs.SetInt ("cash", 0);
		}

		if (!PlayerPrefs.HasKey ("music")) {
			
			PlayerPrefs.SetInt ("music",1);
		}

		if (!PlayerPrefs.HasKey ("sound")) {

			PlayerPrefs.SetInt ("sound",1);
		}

		SetSoundValues ();

		// Filled in child order, so cars[num] is CarParent's child num, which Show_Car relies on
		// when it hides children by index and shows cars[num].
		for (int i = 0; i < CarParent.childCount; i++) {

			cars.Add (CarParent.GetChild (i));
		}

		for (int i = 0; i < CamPointsParent.childCount; i++) {

			CamPoints.Add (CamPointsParent.GetChild (i));
		}

		car_panel = false;

	}

	public void Play_btn(){

		// Each time the selector opens, it starts again at car 0.
		num = 0;
		MenuPanel.SetActive (false);
		CarPanel.SetActive (true);
		car_panel = true;
		CarParents.SetActive (true);
		Show_Car ();
	}

	public void RateUS(){

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.racinggame");

	}

	public void More(){

		Application.OpenURL ("https://play.google.com/store/apps/developer?id=Example+Studio&hl=en");
	}

	public void Exit_Btn(){
		
		ExitPanel.SetActive (true);

	}

	public void Exit_yes(){
		
		Application.Quit ();

	}

	public void Exit_no(){
		
		ExitPanel.SetActive (false);

	}

	public void Setting_btn(){

		SettingPanel.SetActive (true);
	}

	public void Setting_ok(){

		SettingPanel.SetActive (false);

	}

	/// <summary>
	/// Stored 1 means on and 0 means off; the icon and listener volume follow, and sound on keeps
	/// the volume 0 while music is off.
	/// </summary>
	public void SoundBtn(){

		if (PlayerPrefs.GetInt ("sound") == 1) {

			Sound.sprite = s_off;
			Sound.SetNativeSize ();
			PlayerPrefs.SetInt ("sound",0);
			AudioListener.volume = 0f;
		} else {

			Sound.sprite = s_on;
			Sound.SetNativeSize ();
			PlayerPrefs.SetInt ("sound",1);
			AudioListener.volume = PlayerPrefs.GetInt ("music");
		}
	}

	/// <summary>
	/// Turning music on restores the volume only from the sound flag, so with sound stored as 0 the
	/// volume stays 0.
	/// </summary>
	public void Musicbtn(){


		if (PlayerPrefs.GetInt ("music") == 1) {

			Music.sprite = m_off;
			Music.SetNativeSize ();
			AudioListener.volume = 0f;
			PlayerPrefs.SetInt ("music",0);
		} else {

			Music.sprite = m_on;
			Music.SetNativeSize ();
			AudioListener.volume = PlayerPrefs.GetInt ("sound");
			PlayerPrefs.SetInt ("music",1);
		}
	}

	/// <summary>
	/// Applies the stored settings to the icons at start. Only the music setting sets the volume
	/// here, and music on keeps it 0 while sound is off.
	/// </summary>
	void SetSoundValues(){
		if (PlayerPrefs.GetInt ("sound") == 0) {

			Sound.sprite = s_off;
			Sound.SetNativeSize ();

		} else {

			Sound.sprite = s_on;
			Sound.SetNativeSize ();

		}

		if (PlayerPrefs.GetInt ("music") == 0) {

			Music.sprite = m_off;
			AudioListener.volume = 0f;
			Music.SetNativeSize ();

		} else {

			Music.sprite = m_on;
			AudioListener.volume = PlayerPrefs.GetInt ("sound");
			Music.SetNativeSize ();

		}

	}

	// Update is called once per frame
	void Update () {
		

		// Reading PlayerPrefs every frame keeps both coin labels current after purchases and ad
		// rewards.
		coin_.text = PlayerPrefs.GetInt ("cash").ToString ();
		
		Coins.text = PlayerPrefs.GetInt ("cash").ToString();

	}

	/// <summary>
	/// Wraps around, so with 5 cars, Left from index 0 shows car 4.
	/// </summary>
	public void Left(){

		if (num == 0) {

			num = CarParent.childCount - 1;

		} else {

			num--;

		}

		timer = 0f;

		Show_Car();
	}

	/// <summary>
	/// Wraps around, so with 5 cars, Right from index 4 returns to car 0.
	/// </summary>
	public void Right(){
		
		if (num == CarParent.childCount - 1) {

			num = 0;

		} else {

			num++;

		}

		timer = 0f;

		Show_Car ();

	}

	public void Show_Car(){

		// Every car is hidden first, so only cars[num] stays visible.
		for (int i = 0; i < CarParent.childCount; i++) {

			CarParent.GetChild (i).gameObject.SetActive (false);
		}

		cars [num].gameObject.SetActive (true);

		// Owned cars show Next. Unowned cars show Buy and a price label taken from CarPrice[num],
		// so CarPrice needs an entry for every car.
		if (PlayerPrefs.GetInt ("car_" + num) == 1) {

			Next.SetActive (true);
			Buy_Btn.SetActive(false);
			cash.transform.parent.gameObject.SetActive (false);

		} else {

			Next.SetActive (false);
			Buy_Btn.SetActive (true);
			cash.transform.parent.gameObject.SetActive (true);
			cash.text = CarPrice[num]+" $";

		}

	}

	public void Back_(){

		CarPanel.SetActive (false);
		MenuPanel.SetActive (true);
		car_panel = false;
		CarParents.SetActive (false);
	}

	public void Next_btn(){

		selectedCar = num;
		CarParents.SetActive (false);
		Loading.SetActive (true);
		// The scene name has to match a scene included in the build.
		SceneManager.LoadScene ("Gameplay");

	}

	public void Buy(){

		// Buys only when cash covers the price: 120 cash and a price of 100 leaves 20. Otherwise
		// nothing changes. Show_Car redraws in either case, so a bought car switches to Next.
		if (PlayerPrefs.GetInt ("cash") >= CarPrice [num]) {
			
			PlayerPrefs.SetInt ("cash", PlayerPrefs.GetInt ("cash") - CarPrice [num]);
			PlayerPrefs.SetInt ("car_" + num, 1);
		}
		Show_Car ();

	}
	/// <summary>
	/// Coins are granted later, in OnRewards, once the ad reports its result.
	/// </summary>
	public void watchVideoToGetCoins(){
		if (Advertisement.IsReady ("rewardedVideo")) {
			var options = new ShowOptions {resultCallback = OnRewards }; Advertisement.Show ("rewardedVideo",options);
		}
		else{
			Debug.Log ("Rewarded Ad not Avaliable");
		}
	}
	/// <summary>
	/// Fifty coins only for Finished. Skipped or failed ads give nothing.
	/// </summary>
	public void OnRewards(ShowResult result){
		switch(result){
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			PlayerPrefs.SetInt ("cash",PlayerPrefs.GetInt ("cash") + 50); coin_.text = PlayerPrefs.GetInt ("cash").ToString();Coins.text = PlayerPrefs.GetInt ("cash").ToString();
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}

	}
}
