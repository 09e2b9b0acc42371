// Stand-in for UnityEngine.SceneManagement, not the real engine: scenes are the host's builders in EngineLoop.Scenes.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	// A scene load; it switches at the start of a frame once allowSceneActivation is true.
	public class AsyncOperation
	{
		internal string scene;

		public bool allowSceneActivation { get; set; } = true;

		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public struct Scene
	{
		readonly string sceneName;

		internal Scene(string name)
		{
			sceneName = name;
		}

		public string name
		{
			get { return sceneName ?? ""; }
		}
	}

	public static class SceneManager
	{
		static string active;
		static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene()
		{
			return new Scene(active);
		}

		public static void LoadScene(string sceneName)
		{
			LoadSceneAsync(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!EngineLoop.Scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation { scene = sceneName };
			pending.Add(op);
			return op;
		}

		// Called by EngineLoop.Frame first: unloads the scene's objects but the kept ones, builds the next.
		internal static void SwitchPending()
		{
			if (pending.Count == 0 || !pending[0].allowSceneActivation)
				return;
			AsyncOperation op = pending[0];
			pending.RemoveAt(0);
			Scene old = GetActiveScene();
			foreach (GameObject g in EngineLoop.objects.ToArray())
				if (!g.destroyed && !g.isAsset && !g.dontDestroy && g.transformT.parentT == null && g.hideFlags == HideFlags.None)
					EngineLoop.DestroyNow(g);
			active = op.scene;
			EngineLoop.BuildScene(EngineLoop.Scenes[op.scene]);
			op.isDone = true;
			activeSceneChanged?.Invoke(old, GetActiveScene());
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void Clear()
		{
			active = null;
			pending.Clear();
			sceneLoaded = null;
			activeSceneChanged = null;
		}
	}
}
