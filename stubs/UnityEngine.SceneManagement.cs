// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the build order holds each
// scene's name and the code of the start that builds its objects; a load takes effect at the end of
// the frame, when the old scene's objects go and the new ones are built.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {

	public struct Scene {
		public string name;
	}

	public static class SceneManager {
		public static List<(string name, Action build)> buildOrder = new List<(string name, Action build)> ();
		static int active = -1, next = -1;

		public static void LoadScene (int sceneBuildIndex) { next = sceneBuildIndex; }
		public static void LoadScene (string sceneName) { next = buildOrder.FindIndex (s => s.name == sceneName); }
		public static Scene GetActiveScene () { return new Scene { name = buildOrder [active].name }; }

		internal static void EndFrame () {
			if (next < 0) return;
			active = next;
			next = -1;
			Engine.roots.Clear ();
			buildOrder [active].build ();
		}
	}
}
