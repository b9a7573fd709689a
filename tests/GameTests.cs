/*
 * Each test feeds command lines to Program.Command as a player would, then checks the result
 * through PlayerPrefs, the live object tree, UI texts and the captured console output. The
 * constructor gives every test a fresh splash scene, empty PlayerPrefs and normal time. Play moves
 * from the splash screen into a running Gameplay scene with the default car. Timers are checked on
 * both sides of their deadline, just before and just after. This works because a wait rounds to
 * sixtieths of a second, so a gap of 0.1 to 0.2 seconds always crosses the deadline.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Plays the start's scenes through its commands. The engine's state is static, so every test is
/// in this one class, which xunit runs one test at a time.
/// </summary>
public class GameTests {

	/// <summary>
	/// Debug.Log, Application.Quit, Application.OpenURL and the ad stub all print through Console.
	/// Tests therefore detect ads, purchases, links and quitting by their text.
	/// </summary>
	readonly StringWriter output = new StringWriter ();

	public GameTests () {
		System.Console.SetOut (output);
		// A previous test may have left timeScale at 0 after a pause or a failed run. That would
		// make every frame zero-length and freeze all timers.
		Time.timeScale = 1f;
		Program.Begin ();
		// Clearing PlayerPrefs after Begin is still early enough: Begin's frame only built the
		// splash objects, and none of them has run Start yet.
		PlayerPrefs.DeleteAll ();
	}

	static void Run (params string[] lines) { foreach (var line in lines) Program.Command (line); }
	/// <summary>
	/// Waits 6 seconds to pass the five-second splash, then goes through the car panel with car 0.
	/// The final 0.1 seconds lets the Gameplay objects start, because a load takes effect only at
	/// the end of a frame.
	/// </summary>
	static void Play () { Run ("wait 6", "click Play_btn", "click Next_btn", "wait 0.1"); }
	/// <summary>
	/// Finds only live objects, taking the first in tree order.
	/// </summary>
	static T Get<T> () where T : Object { return Object.FindObjectOfType<T> (); }
	/// <summary>
	/// Throws when no live object has the name, because Find then returns null.
	/// </summary>
	static string Text (string name) { return GameObject.Find (name).GetComponent<Text> ().text; }
	static string Scene () { return SceneManager.GetActiveScene ().name; }
	/// <summary>
	/// Names come back in argument order, not tree order, so the expected strings follow the
	/// arguments.
	/// </summary>
	static string Shown (params string[] names) { return string.Join (" ", names.Where (n => GameObject.Find (n) != null)); }

	static bool HurdlesTrigger () {
		var hurdles = Get<pathgenerator> ().prefab_hurdle;
		// Single throws unless every hurdle in every segment agrees, so the check also proves the
		// hurdles were switched together.
		return hurdles.SelectMany (h => Enumerable.Range (0, h.childCount).Select (j => h.GetChild (j).GetComponent<BoxCollider> ().isTrigger)).Distinct ().Single ();
	}

	[Fact]
	public void SplashOpensTheMenuAfterFiveSeconds () {
		// 4.9 seconds is 294 frames. The next 0.2 seconds adds 12 frames, crossing the 5-second
		// mark.
		Run ("wait 4.9");
		Assert.Equal ("splash", Scene ());
		Run ("wait 0.2");
		Assert.Equal ("menu", Scene ());
	}

	[Fact]
	public void FirstLaunchOwnsCarZeroWithSoundAndMusicOn () {
		Run ("wait 6");
		var ui = Get<UiController> ();
		// GetInt gives 0 for a missing key, so "cash=0" holds whether or not the key was written.
		Assert.Equal ("car_0=1 cash=0 music=1 sound=1", string.Join (" ", new [] { "car_0", "cash", "music", "sound" }.Select (k => k + "=" + PlayerPrefs.GetInt (k))));
		Assert.Equal ("s_on m_on 1", ui.Sound.sprite.name + " " + ui.Music.sprite.name + " " + AudioListener.volume);
		// Cash is changed behind the menu's back. The test expects both texts to show it within
		// 0.1 seconds.
		PlayerPrefs.SetInt ("cash", 7);
		Run ("wait 0.1");
		Assert.Equal ("7 7", ui.Coins.text + " " + ui.coin_.text);
	}

	[Fact]
	public void CarShopShowsOwnedCarsWithNextOthersWithPriceAndWraps () {
		Run ("wait 6", "click Play_btn");
		Assert.Equal ("CarPanel Car0 Next", Shown ("MenuPanel", "CarPanel", "Car0", "Car1", "Car2", "Next", "Buy_Btn", "Price"));
		// Car order wraps: Right goes from 0 to 1, Left then goes 1 to 0 to 2, and Right goes from
		// 2 back to 0.
		Run ("click Right");
		Assert.Equal ("Car1 Buy_Btn Price", Shown ("Car0", "Car1", "Car2", "Next", "Buy_Btn", "Price"));
		Assert.Equal ("50 $", Text ("cash"));
		Run ("click Left", "click Left");
		Assert.Equal ("Car2", Shown ("Car0", "Car1", "Car2"));
		Assert.Equal ("100 $", Text ("cash"));
		Run ("click Right");
		Assert.Equal ("Car0 Next", Shown ("Car0", "Car1", "Car2", "Next", "Buy_Btn"));
		Run ("click Back_");
		Assert.Equal ("MenuPanel", Shown ("MenuPanel", "CarPanel", "Car0"));
	}

	[Fact]
	public void BuyTakesThePriceOnlyWhenCashCoversIt () {
		Run ("wait 6", "click Play_btn", "click Right");
		// 49 is one short of car 1's price of 50, so the purchase must be refused.
		PlayerPrefs.SetInt ("cash", 49);
		Run ("click Buy");
		Assert.Equal (49, PlayerPrefs.GetInt ("cash"));
		Assert.Equal ("Buy_Btn 0", Shown ("Buy_Btn", "Next") + " " + PlayerPrefs.GetInt ("car_1"));
		PlayerPrefs.SetInt ("cash", 60);
		Run ("click Buy");
		// 60 minus the price of 50 leaves 10.
		Assert.Equal (10, PlayerPrefs.GetInt ("cash"));
		Assert.Equal ("Next 1", Shown ("Buy_Btn", "Next") + " " + PlayerPrefs.GetInt ("car_1"));
	}

	[Fact]
	public void NextLoadsTheRunWithTheSelectedCar () {
		Run ("wait 6", "click Play_btn", "click Left");
		// Exactly 100 covers car 2's price of 100.
		PlayerPrefs.SetInt ("cash", 100);
		var ui = Get<UiController> ();
		Run ("click Buy", "click Next_btn");
		// The old menu's UiController is still reachable through ui after the scene switch cleared
		// the roots. The active scene is already Gameplay because the load happened at the end of
		// Next_btn's frame.
		Assert.True (ui.Loading.activeSelf);
		Assert.Equal (2, UiController.selectedCar);
		Assert.Equal ("Gameplay", Scene ());
		Run ("wait 0.1");
		Assert.Equal ("Car2", Shown ("Car0", "Car1", "Car2"));
	}

	[Fact]
	public void SettingsSwitchSoundAndMusicAndKeepThem () {
		Run ("wait 6", "click Setting_btn", "click SoundBtn");
		var ui = Get<UiController> ();
		Assert.Equal ("SettingPanel s_off 0 0", Shown ("SettingPanel") + " " + ui.Sound.sprite.name + " " + PlayerPrefs.GetInt ("sound") + " " + AudioListener.volume);
		// Resets the volume so the music switch's effect on it is seen on its own.
		AudioListener.volume = 1f;
		Run ("click Musicbtn");
		Assert.Equal ("m_off 0 0", ui.Music.sprite.name + " " + PlayerPrefs.GetInt ("music") + " " + AudioListener.volume);
		// Reloads the menu directly to show that both switches are read back from PlayerPrefs.
		SceneManager.LoadScene ("menu");
		Run ("wait 0.1");
		ui = Get<UiController> ();
		Assert.Equal ("s_off m_off 0 0 0", ui.Sound.sprite.name + " " + ui.Music.sprite.name + " " + PlayerPrefs.GetInt ("sound") + " " + PlayerPrefs.GetInt ("music") + " " + AudioListener.volume);
		Run ("click Setting_btn", "click SoundBtn");
		Assert.Equal ("s_on 1 0", ui.Sound.sprite.name + " " + PlayerPrefs.GetInt ("sound") + " " + AudioListener.volume);
		Run ("click Musicbtn", "click Setting_ok");
		// The trailing space is expected because Shown returns "" once Setting_ok has closed the
		// panel.
		Assert.Equal ("m_on 1 1 ", ui.Music.sprite.name + " " + PlayerPrefs.GetInt ("music") + " " + AudioListener.volume + " " + Shown ("SettingPanel"));
	}

	[Fact]
	public void ExitDialogClosesOnNoAndQuitsOnYes () {
		Run ("wait 6", "click Exit_Btn");
		Assert.Equal ("ExitPanel", Shown ("ExitPanel"));
		Run ("click Exit_no");
		Assert.Equal ("", Shown ("ExitPanel"));
		// Checks that no quit happened before Yes is pressed.
		Assert.DoesNotContain ("quits", output.ToString ());
		Run ("click Exit_Btn", "click Exit_yes");
		Assert.Contains ("the game quits", output.ToString ());
	}

	[Fact]
	public void RateUsAndMoreGamesOpenTheStore () {
		Run ("wait 6", "click RateUS", "click More");
		Assert.Contains ("open https://play.google.com/store/apps/details?id=com.example.racinggame", output.ToString ());
		Assert.Contains ("open https://play.google.com/store/apps/developer?id=Example+Studio&hl=en", output.ToString ());
	}

	[Fact]
	public void RewardedVideoGivesFiftyCoinsOnlyWhenWatched () {
		// Show calls the result callback synchronously, so the result set before the click is the
		// one the click receives.
		Advertisement.result = ShowResult.Skipped;
		Run ("wait 6", "click watchVideoToGetCoins");
		Advertisement.result = ShowResult.Finished;
		Assert.Equal (0, PlayerPrefs.GetInt ("cash"));
		Run ("click watchVideoToGetCoins");
		Assert.Equal (50, PlayerPrefs.GetInt ("cash"));
		Assert.Equal ("50", Text ("Coins"));
	}

	[Fact]
	public void StoreTapStartsOnePurchaseWhichStaysUnpaid () {
		Run ("wait 6", "tap OpenIAB");
		Assert.DoesNotContain ("purchase", output.ToString ());
		Run ("tap PremiumPack", "tap BuyPro", "tap PremiumPack");
		// Three taps should produce exactly one purchase line. Tapping OpenIAB alone produces
		// none.
		Assert.Single (output.ToString ().Split ('\n').Where (l => l.Contains ("purchase")), "purchase thispremium_pack: not paid");
		Assert.Equal ("0 0", PlayerPrefs.GetInt ("cash") + " " + PlayerPrefs.GetInt ("car_1"));
	}

	[Fact]
	public void RunStartsOnOneThemeWithThreeSegmentsOneSpacingApart () {
		Play ();
		// Hurdles start solid, so meeting one is a collision.
		Assert.False (HurdlesTrigger ());
		Assert.Equal ("sheildBtn", Shown ("sheildBtn"));
		Run ("wait 3.8");
		Assert.Equal ("sheildBtn", Shown ("sheildBtn"));
		Run ("wait 0.2");
		Assert.Equal ("", Shown ("sheildBtn"));
		var themes = new HashSet<int> ();
		// The theme changes between runs, so the test replays until all three themes have
		// appeared, giving up after 60 runs.
		for (int run = 0; run < 60 && themes.Count < 3; run++) {
			var pg = Get<pathgenerator> ();
			// The character at index 3 of "Sky0", "Sky1" or "Sky2" is the theme's digit.
			int bg = RenderSettings.skybox.name [3] - '0';
			themes.Add (bg);
			var car = Get<RCC_CarControllerV3> ().transform.position;
			Assert.Equal (pg.StartPoint [bg].position.z, car.z);
			Assert.InRange (car.z, System.Math.Min (pg.coin_x_0, pg.coin_x_1), System.Math.Max (pg.coin_x_0, pg.coin_x_1));
			Assert.Equal (pg.prefabwise_x_distance [bg], pg.x);
			// Segments are one spacing apart. For example, theme 0 with spacing 100 gives 0, 100
			// and 200.
			Assert.Equal (new [] { 0f, pg.x, 2 * pg.x }, pg.prefab_hurdle.Select (h => h.parent.position.x));
			// Instantiate appends "(Clone)" to each copied segment's name.
			Assert.All (pg.prefab_hurdle, h => Assert.Equal ("Road" + bg + "(Clone)", h.parent.gameObject.name));
			Run ("click Replay", "wait 0.1");
		}
		Assert.Equal (3, themes.Count);
	}

	[Fact]
	public void LeavingASegmentMovesTheOldestPastTheLastFourSecondsLater () {
		Play ();
		var pg = Get<pathgenerator> ();
		Run ("leave road", "wait 3.9");
		Assert.Equal (0f, pg.prefab_hurdle [0].parent.position.x);
		Run ("wait 0.2");
		// After four seconds, the oldest segment jumps past the last. With spacing 100 it moves
		// from 0 to 300, and the next leave sends segment 1 to 400.
		Assert.Equal (3 * pg.x, pg.prefab_hurdle [0].parent.position.x);
		Run ("leave road", "wait 4.1");
		Assert.Equal (4 * pg.x, pg.prefab_hurdle [1].parent.position.x);
	}

	[Fact]
	public void DistanceGrowsWithTheCarsSpeedRoundedUp () {
		Play ();
		Run ("wait 2");
		// The car moves maxspeed units per second along x. At the starting 20, that is one third
		// of a unit per frame.
		var car = Get<RCC_CarControllerV3> ();
		// The run reads the car's speed one frame before the car moves.
		Assert.Equal (((int)System.Math.Ceiling (car.transform.position.x - car.speed / 60f)).ToString (), Text ("Distance_"));
	}

	[Fact]
	public void SpeedCapRisesByTenEveryThirtySecondsAndHoldsAtNinety () {
		Play ();
		var car = Get<RCC_CarControllerV3> ();
		// The cap goes 20, 30, and so on up to 90: seven steps, or 210 seconds. The waits total
		// 211 seconds, and a further 60 seconds shows the cap holding.
		Assert.Equal (20f, car.maxspeed);
		Run ("wait 29.8");
		Assert.Equal (20f, car.maxspeed);
		Run ("wait 0.2");
		Assert.Equal (30f, car.maxspeed);
		Run ("wait 181");
		Assert.Equal (90f, car.maxspeed);
		Run ("wait 60");
		Assert.Equal (90f, car.maxspeed);
	}

	[Fact]
	public void PickingACoinAddsCashAndSendsItToTheEnd () {
		Play ();
		var pg = Get<pathgenerator> ();
		var coin = pg.coins [0];
		// The first coin lies 20 units ahead of the theme's start on x, in a lane on z between
		// coin_x_0 and coin_x_1.
		Assert.Equal (20f, coin.position.x - pg.StartPoint [RenderSettings.skybox.name [3] - '0'].position.x);
		Assert.InRange (coin.position.z, System.Math.Min (pg.coin_x_0, pg.coin_x_1), System.Math.Max (pg.coin_x_0, pg.coin_x_1));
		// Coins are triggers, so the car and the coin both get OnTriggerEnter.
		Run ("meet coin");
		Assert.Equal (1, PlayerPrefs.GetInt ("cash"));
		Assert.False (coin.gameObject.activeSelf);
		// The picked coin moves to the last slot of the list.
		Assert.Same (coin, pg.coins [2]);
		Assert.Equal (coin.position, GameObject.Find ("Effect(Clone)").transform.position);
		// The pickup effect lasts two seconds.
		Run ("wait 1.9");
		Assert.Equal ("Effect(Clone)", Shown ("Effect(Clone)"));
		Run ("wait 0.2");
		Assert.Equal ("", Shown ("Effect(Clone)"));
	}

	[Fact]
	public void ShieldPickupMakesHurdlesHarmlessUntilTheBarDrains () {
		Play ();
		// The shield pickup appears at 25 seconds into the run.
		Run ("wait 24.8");
		Assert.Equal ("", Shown ("sheild"));
		Run ("wait 0.2", "meet sheild");
		var player = Get<PlayerCar> ();
		Assert.True (player.shildOn);
		Assert.True (HurdlesTrigger ());
		Assert.Equal ("ShieldBar SheildEffect", Shown ("ShieldBar", "SheildEffect", "sheild"));
		// With the shield on, hurdles are triggers, so "meet hurdle" sends trigger messages and
		// the car stays live. The bar is nearly drained after 8 seconds and gone by 8.5 seconds.
		Run ("meet hurdle", "wait 8");
		Assert.Equal ("Car0", Shown ("Car0", "CrashPanel", "FailPanel"));
		Assert.True (player.shildOn);
		Assert.InRange (Get<pathgenerator> ().bar.fillAmount, 0.001f, 0.1f);
		Run ("wait 0.5");
		Assert.False (player.shildOn);
		Assert.False (HurdlesTrigger ());
		Assert.Equal ("", Shown ("ShieldBar", "SheildEffect"));
	}

	[Fact]
	public void CrashShowsThePanelThenFailsKeepingTheHigherScore () {
		Play ();
		// The crash panel shows for four seconds, then the fail panel replaces it and time stops.
		Run ("wait 2", "meet hurdle", "wait 3.9");
		Assert.Equal ("CrashPanel", Shown ("Car0", "CrashPanel", "FailPanel"));
		Run ("wait 0.2");
		Assert.Equal ("FailPanel", Shown ("Car0", "CrashPanel", "FailPanel"));
		Assert.Equal (0f, Time.timeScale);
		var score = Text ("Distance_");
		// A first run's distance beats the empty high score, so all three values match.
		Assert.Equal (score + " " + score + " " + score, PlayerPrefs.GetInt ("highscore") + " " + Text ("HighScore") + " " + Text ("HighScore_heading"));
		Run ("click Replay");
		// An unbeatable high score stays saved and is shown in the heading, while HighScore shows
		// this run's distance.
		PlayerPrefs.SetInt ("highscore", 100000);
		Run ("wait 1", "meet hurdle", "wait 4.1");
		Assert.Equal ("100000 100000", PlayerPrefs.GetInt ("highscore") + " " + Text ("HighScore_heading"));
		Assert.Equal (Text ("Distance_"), Text ("HighScore"));
	}

	[Fact]
	public void VideoRevivesTheCarWithItsShieldOnlyWhenWatched () {
		Play ();
		// The ad result is Finished here, so the video revives the car with its shield on.
		Run ("meet hurdle", "wait 1", "click VideotoResume", "wait 4");
		Assert.Equal ("Car0", Shown ("Car0", "CrashPanel", "FailPanel"));
		Assert.True (Get<PlayerCar> ().shildOn);
		Assert.Contains ("ad shown: rewardedVideo", output.ToString ());
		Run ("wait 5", "meet hurdle", "wait 4.1");
		var pg = Get<pathgenerator> ();
		// Skipped and Failed results leave the fail panel up and time stopped.
		pg.OnRewards (ShowResult.Skipped);
		pg.OnRewards (ShowResult.Failed);
		Assert.Equal ("FailPanel 0", Shown ("Car0", "CrashPanel", "FailPanel") + " " + Time.timeScale);
		Run ("click VideotoResume");
		Assert.Equal ("Car0 1", Shown ("Car0", "CrashPanel", "FailPanel") + " " + Time.timeScale);
		Assert.True (Get<PlayerCar> ().shildOn);
	}

	[Fact]
	public void VideoTurnsTheShieldOn () {
		Play ();
		Run ("click VideotoShield");
		Assert.True (Get<PlayerCar> ().shildOn);
		Assert.True (HurdlesTrigger ());
	}

	[Fact]
	public void PauseFreezesTimeUntilResumeAndHomeOrReplayRestartIt () {
		Play ();
		// At timeScale 0, the 5-second wait adds no game time, so the shield button's four-second
		// timer has not run out.
		Run ("click Pause", "wait 5");
		Assert.Equal ("PausePanel sheildBtn 0", Shown ("PausePanel", "sheildBtn") + " " + Time.timeScale);
		Run ("click Resume", "wait 3.5");
		Assert.Equal ("sheildBtn", Shown ("PausePanel", "sheildBtn"));
		Run ("wait 0.5");
		Assert.Equal ("", Shown ("PausePanel", "sheildBtn"));
		Run ("click Pause", "click Home");
		// Home restores time before loading the menu.
		Assert.Equal ("menu 1", Scene () + " " + Time.timeScale);
		Run ("wait 0.1", "click Play_btn", "click Next_btn", "wait 0.1", "click Pause");
		var pg = Get<pathgenerator> ();
		Run ("click Replay", "wait 0.1");
		Assert.Equal ("Gameplay 1", Scene () + " " + Time.timeScale);
		// Replay reloads Gameplay, which builds a new pathgenerator.
		Assert.NotSame (pg, Get<pathgenerator> ());
	}

	[Fact]
	public void CompleteShowsThePanelWithTheHighScore () {
		Play ();
		Run ("wait 1", "click GameComp");
		Assert.Equal ("CompPanel", Shown ("CompPanel"));
		// One second at speed 20 travels about 20 units, so the saved high score is above zero.
		Assert.True (PlayerPrefs.GetInt ("highscore") > 0);
		Assert.Equal (PlayerPrefs.GetInt ("highscore") + " " + PlayerPrefs.GetInt ("highscore"), Text ("HighScore") + " " + Text ("HighScore_heading"));
	}
}
