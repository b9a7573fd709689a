// Stand-in for Unity's UI (UnityEngine.UI): texts and images hold their values; nothing is drawn.
namespace UnityEngine.UI {

	public class Text : Component {
		public string text;
	}

	public class Image : Component {
		public Sprite sprite;
		public float fillAmount = 1f;
		public void SetNativeSize () { }
	}
}
