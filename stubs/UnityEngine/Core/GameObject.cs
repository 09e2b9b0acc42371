// Stand-in for UnityEngine (GameObject, Component, Behaviour), not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformT;
		internal bool activeSelfFlag = true;
		internal bool isAsset;
		internal bool dontDestroy;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool rect)
		{
			objName = name;
			EngineLoop.Created(this);
			transformT = (Transform)Attach(rect ? typeof(RectTransform) : typeof(Transform));
		}

		public Transform transform
		{
			get { return transformT; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return activeSelfFlag; }
			internal set { activeSelfFlag = value; }
		}

		public bool activeInHierarchy
		{
			get { return activeSelfFlag && (transformT.parentT == null || transformT.parentT.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value)
				return;
			activeSelfFlag = value;
			EngineLoop.Sync(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transformT is RectTransform))
					ReplaceTransform();
				return transformT;
			}
			// Only the first type of each RequireComponent is added here, unlike Unity, which adds
			// every type it names, up to three.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = Attach(type);
			EngineLoop.SyncOne(c);
			return c;
		}

		internal Component Attach(Type type)
		{
			GameObject prev = EngineLoop.constructing;
			EngineLoop.constructing = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				EngineLoop.constructing = prev;
			}
			c.go = this;
			components.Add(c);
			EngineLoop.components.Add(c);
			return c;
		}

		void ReplaceTransform()
		{
			Transform old = transformT;
			var n = (RectTransform)Attach(typeof(RectTransform));
			components.Remove(n);
			components[0] = n;
			n.localPos = old.localPos;
			n.localScl = old.localScl;
			n.rot = old.rot;
			n.parentT = old.parentT;
			if (old.parentT != null)
				old.parentT.children[old.parentT.children.IndexOf(old)] = n;
			n.children.AddRange(old.children);
			foreach (Transform c in n.children)
				c.parentT = n;
			old.destroyed = true;
			EngineLoop.components.Remove(old);
			transformT = n;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !g.activeInHierarchy)
				return;
			foreach (Component c in g.components)
				if (c is T t)
					found.Add(t);
			foreach (Transform child in g.transformT.children)
				Collect(child.gameObject, includeInactive, found);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		internal bool enabledSent;
		internal bool started;

		public Component()
		{
			go = EngineLoop.constructing;
		}

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		public T GetComponent<T>()
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return go.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return go.GetComponentsInChildren<T>(includeInactive);
		}
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				EngineLoop.SyncOne(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && go.activeInHierarchy; }
		}
	}
}
