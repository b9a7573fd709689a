// Stand-in for the ads network's manager: there is no ad network here, so it only says that a
// rewarded ad was asked for.
using UnityEngine;

public class AdsManager : MonoBehaviour {

	public void ShowRewardedAd () {
		Debug.Log ("rewarded ad asked for");
	}
}
