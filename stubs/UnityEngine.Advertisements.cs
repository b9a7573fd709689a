// Stand-in for Unity Ads (UnityEngine.Advertisements): there is no ad network here, so an ad is
// always ready and every ad shown ends with result: watched to the end unless a test sets it.
namespace UnityEngine.Advertisements {

	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public System.Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady (string placementId) { return true; }

		public static void Show (string placementId, ShowOptions showOptions) {
			Debug.Log ("ad shown: " + placementId);
			showOptions.resultCallback (result);
		}
	}
}
