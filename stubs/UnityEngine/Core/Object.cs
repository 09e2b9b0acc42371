// Stand-in for UnityEngine (engine object model: Object, Instantiate, Destroy), not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum HideFlags
	{
		None = 0,
		HideAndDontSave = 61
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;

		/// <summary>
		/// Only the one-type constructor exists here; Unity's RequireComponent also takes two or
		/// three types.
		/// </summary>
		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	public class Object
	{
		internal string objName;
		internal bool destroyed;
		internal bool dying;

		public string name
		{
			get { return this is Component c ? c.gameObject.objName : objName; }
			set
			{
				if (this is Component c)
					c.gameObject.objName = value;
				else
					objName = value;
			}
		}

		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent);
		}

		// Destroyed at the end of the frame, as the engine does.
		public static void Destroy(Object obj)
		{
			EngineLoop.DestroyLater(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object this marks its root, whereas Unity only warns and does not keep
			// objects that are not roots.
			if (!ReferenceEquals(g, null))
				g.transform.root.gameObject.dontDestroy = true;
		}

		static Object Clone(Object original, Transform parent)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (ReferenceEquals(src, null))
			{
				var copy = (Object)Copier.New(original.GetType());
				Copier.CopyFields(original, copy, map, 0);
				copy.objName = original.objName + "(Clone)";
				return copy;
			}
			GameObject root;
			var pairs = new List<Component>();
			EngineLoop.holding++;
			try
			{
				root = CloneTree(src, map, pairs);
				foreach (Component c in pairs)
					Copier.CopyFields(c, map[c], map, 0);
				root.objName = src.objName + "(Clone)";
				if (parent != null)
					root.transform.Link(parent);
				else
					root.transform.localPos = src.transform.position;
			}
			finally
			{
				EngineLoop.holding--;
			}
			EngineLoop.Sync(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs)
		{
			var g = new GameObject(src.objName, src.transform is RectTransform);
			g.activeSelf = src.activeSelf;
			Transform st = src.transform, t = g.transform;
			t.localPos = st.localPos;
			t.localScl = st.localScl;
			t.rot = st.rot;
			map[src] = g;
			map[st] = t;
			pairs.Add(st);
			for (int i = 1; i < src.components.Count; i++)
			{
				Component c = src.components[i];
				map[c] = g.Attach(c.GetType());
				pairs.Add(c);
			}
			foreach (Transform child in st.children.ToArray())
				CloneTree(child.gameObject, map, pairs).transform.Link(t);
			return g;
		}
	}

	// Field copying for Instantiate: the game's types keep what the engine would serialize (public or
	// [SerializeField] fields of serializable types); stand-in types keep all their fields. References to
	// objects of the copied hierarchy point at their copies, nested serializable values are copied.
	internal static class Copier
	{
		static readonly Assembly stubs = typeof(Object).Assembly;
		const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static object New(Type t)
		{
			if (t.IsValueType)
				return Activator.CreateInstance(t);
			ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static bool Serialized(FieldInfo f)
		{
			return !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static bool Engine(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(ScriptableObject);
		}

		static bool Deep(Type t)
		{
			if (t.Assembly == stubs)
				return typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve) || (Marked(t) && !t.IsValueType);
			return Marked(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		static bool Marked(Type t)
		{
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool Kept(Type t)
		{
			if (t.IsArray)
				return Kept(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Kept(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Assembly == stubs) || Deep(t);
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && !Engine(t); t = t.BaseType)
			{
				bool stub = t.Assembly == stubs;
				foreach (FieldInfo f in t.GetFields(Fields))
					if (stub || (Serialized(f) && !f.IsInitOnly && Kept(f.FieldType)))
						f.SetValue(dst, Value(f.GetValue(src), map, depth));
			}
			if (src is Behaviour b)
				((Behaviour)dst).isEnabled = b.isEnabled;
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth)
		{
			// A null nested serializable field stays null in the copy, while Unity's serializer
			// would give the clone a new default instance there.
			if (v == null)
				return null;
			if (v is Object o)
				return map.TryGetValue(o, out Object m) ? m : o;
			// Listeners added in code to a UnityEvent are carried into the copy here and
			// retargeted to the copied objects; Unity's Instantiate copies only persistent calls,
			// so its clone starts without them.
			if (v is Delegate d)
				return Rebind(d, map);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || depth > 10)
				return v;
			if (v is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					c.SetValue(Value(a.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (object x in (IList)v)
					l.Add(Value(x, map, depth + 1));
				return l;
			}
			if (!Deep(t))
				return v;
			object copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : New(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}

		static Delegate Rebind(Delegate d, Dictionary<Object, Object> map)
		{
			Delegate r = null;
			foreach (Delegate x in d.GetInvocationList())
				r = Delegate.Combine(r, x.Target is Object o && map.TryGetValue(o, out Object m)
					? Delegate.CreateDelegate(x.GetType(), m, x.Method) : x);
			return r;
		}
	}

	public class ScriptableObject : Object
	{
	}
}
