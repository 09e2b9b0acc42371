// Stand-in for the engine's player loop and message dispatch, not the real engine: the host's handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

		public static bool QuitRequested { get; private set; }

		internal static event Action OnTick;
		internal static event Action OnReset;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Component> startQueue = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static GameObject constructing;
		internal static int holding;
		static bool buildingAsset;
		static List<GameObject> deferred;
		static MonoBehaviour runner;

		sealed class RunnerBehaviour : MonoBehaviour
		{
		}

		/// <summary>
		/// Frame sends no FixedUpdate or LateUpdate, which Unity's player loop sends to scripts
		/// every frame.
		/// </summary>
		public static void Frame()
		{
			Time.Advance();
			SceneManager.SwitchPending();
			while (startQueue.Count > 0)
			{
				Component c = startQueue[0];
				startQueue.RemoveAt(0);
				if (c.destroyed || c.started || !c.enabledSent)
					continue;
				c.started = true;
				Send(c, "Start");
			}
			foreach (Component c in components.ToArray())
				if (!c.destroyed && c.started && c.enabledSent)
					Send(c, "Update");
			foreach (Coroutine co in coroutines.ToArray())
				if (co.DueAfterUpdate)
					co.Step();
			foreach (KeyValuePair<int, Action> l in later.ToArray())
				if (l.Key <= Time.frameCount)
				{
					later.Remove(l);
					l.Value();
				}
			OnTick?.Invoke();
			// Rendering: UI graphics build their meshes, scripts on enabled cameras get OnPreRender.
			foreach (Component c in components.ToArray())
				if (c is UI.Graphic g && g.enabledSent)
					g.Rebuild();
				else if (c is Camera && c.enabledSent)
					foreach (Component s in c.go.components.ToArray())
						if (s is MonoBehaviour && s.enabledSent)
							Send(s, "OnPreRender");
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && co.wait is WaitForEndOfFrame)
					co.Step();
			// Objects passed to Destroy go only after rendering and the end-of-frame coroutines
			// here, while Unity removes them after the Update loop and before rendering.
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transformT.parentT == null)
					DestroyNow(g);
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			startQueue.Clear();
			destroyQueue.Clear();
			later.Clear();
			Scenes.Clear();
			Prefabs.Clear();
			deferred = null;
			buildingAsset = false;
			holding = 0;
			runner = null;
			QuitRequested = false;
			Time.Clear();
			SceneManager.Clear();
			Resources.Clear();
			AudioListener.volume = 1f;
			OnReset?.Invoke();
		}

		// Builds a prefab with no messages sent; it stays an asset: never awake, not in any scene.
		public static void RegisterPrefab(string name, Func<GameObject> build)
		{
			bool was = buildingAsset;
			buildingAsset = true;
			try
			{
				GameObject g = build();
				MarkAsset(g);
				Prefabs[name] = g;
			}
			finally
			{
				buildingAsset = was;
			}
		}

		static void MarkAsset(GameObject g)
		{
			g.isAsset = true;
			foreach (Transform t in g.transformT.children)
				MarkAsset(t.gameObject);
		}

		public static IEnumerable<GameObject> SceneRoots()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && !g.isAsset && g.transformT.parentT == null && g.hideFlags == HideFlags.None)
					yield return g;
		}

		// Stand-in only: the host's app gains or loses focus.
		public static void Focus(bool focus)
		{
			SendMessageToAll("OnApplicationFocus", focus);
		}

		internal static void RequestQuit()
		{
			QuitRequested = true;
			SendMessageToAll("OnApplicationQuit");
		}

		internal static void Later(int frames, Action action)
		{
			later.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(1, frames), action));
		}

		internal static void SendMessageToAll(string method, params object[] args)
		{
			foreach (Component c in components.ToArray())
				if (!c.destroyed && !c.go.isAsset && c.go.activeInHierarchy)
					Send(c, method, args);
		}

		internal static MonoBehaviour Runner
		{
			get
			{
				if (runner == null)
				{
					bool asset = buildingAsset;
					List<GameObject> d = deferred;
					int h = holding;
					buildingAsset = false;
					deferred = null;
					holding = 0;
					try
					{
						var g = new GameObject("EngineLoop Runner");
						g.hideFlags = HideFlags.HideAndDontSave;
						g.dontDestroy = true;
						runner = g.AddComponent<RunnerBehaviour>();
					}
					finally
					{
						buildingAsset = asset;
						deferred = d;
						holding = h;
					}
				}
				return runner;
			}
		}

		// Scene builders run with messages held back; what they made then gets Awake and OnEnable in
		// creation order.
		internal static void BuildScene(Action builder)
		{
			var made = new List<GameObject>();
			deferred = made;
			try
			{
				builder();
			}
			finally
			{
				deferred = null;
			}
			foreach (GameObject g in made)
				foreach (Component c in g.components.ToArray())
					SyncOne(c);
			foreach (GameObject g in made)
				Sync(g);
		}

		internal static void Created(GameObject g)
		{
			objects.Add(g);
			g.isAsset = buildingAsset;
			if (deferred != null)
				deferred.Add(g);
		}

		static bool Held(GameObject g)
		{
			if (g.isAsset || holding > 0)
				return true;
			if (deferred == null)
				return false;
			if (!deferred.Contains(g))
				deferred.Add(g);
			return true;
		}

		// Brings the messages of g and its children in line with their active and enabled state.
		internal static void Sync(GameObject g)
		{
			if (g.destroyed || Held(g))
				return;
			foreach (Component c in g.components.ToArray())
				SyncOne(c);
			foreach (Transform t in g.transformT.children.ToArray())
				Sync(t.gameObject);
		}

		internal static void SyncOne(Component c)
		{
			GameObject g = c.go;
			if (c.destroyed || Held(g))
				return;
			if (!g.activeInHierarchy)
			{
				if (c.enabledSent)
				{
					c.enabledSent = false;
					Send(c, "OnDisable");
				}
				if (c is MonoBehaviour m)
					m.StopAllCoroutines();
				return;
			}
			if (!c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
				if (c.destroyed || !g.activeInHierarchy)
					return;
			}
			bool want = !(c is Behaviour b) || b.isEnabled;
			if (want == c.enabledSent)
				return;
			c.enabledSent = want;
			if (want)
			{
				if (!c.started)
					startQueue.Add(c);
				Send(c, "OnEnable");
			}
			else
			{
				Send(c, "OnDisable");
			}
		}

		// Message methods are found by name and parameter count, private ones too, walking base classes.
		internal static void Send(Component c, string name, params object[] args)
		{
			Type type = c.GetType();
			var key = (type, name, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = type; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (mi.Name == name && mi.GetParameters().Length == args.Length)
						{
							m = mi;
							break;
						}
				methods[key] = m;
			}
			if (m == null)
				return;
			try
			{
				if (m.Invoke(c, args) is IEnumerator routine && c is MonoBehaviour mb)
					mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException ex)
			{
				Debug.LogException(ex.InnerException);
			}
		}

		internal static void DestroyLater(Object o)
		{
			if (!ReferenceEquals(o, null) && !o.destroyed && !destroyQueue.Contains(o))
				destroyQueue.Add(o);
		}

		// OnDisable for the enabled ones, then OnDestroy for the awoken ones, then the objects are gone.
		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform is skipped with nothing logged, whereas Unity logs an error
			// and keeps the Transform.
			if (ReferenceEquals(o, null) || o.destroyed || o.dying || o is Transform)
				return;
			o.dying = true;
			if (o is GameObject g)
			{
				var tree = new List<GameObject>();
				Collect(g, tree);
				foreach (GameObject x in tree)
					foreach (Component c in x.components.ToArray())
						Disable(c);
				foreach (GameObject x in tree)
					foreach (Component c in x.components.ToArray())
						if (c.awoken)
						{
							c.awoken = false;
							Send(c, "OnDestroy");
						}
				foreach (GameObject x in tree)
				{
					foreach (Component c in x.components)
						Drop(c);
					x.destroyed = true;
					objects.Remove(x);
				}
				g.transformT.Link(null);
			}
			else if (o is Component c)
			{
				Disable(c);
				if (c.awoken)
					Send(c, "OnDestroy");
				Drop(c);
				c.go.components.Remove(c);
			}
			else
			{
				o.destroyed = true;
			}
		}

		static void Collect(GameObject g, List<GameObject> tree)
		{
			tree.Add(g);
			g.dying = true;
			foreach (Transform t in g.transformT.children.ToArray())
				Collect(t.gameObject, tree);
		}

		static void Disable(Component c)
		{
			if (c.enabledSent)
			{
				c.enabledSent = false;
				Send(c, "OnDisable");
			}
			if (c is MonoBehaviour m)
				m.StopAllCoroutines();
		}

		static void Drop(Component c)
		{
			c.destroyed = true;
			components.Remove(c);
		}
	}
}
