// Stand-in for UnityEngine.Resources and TextAsset, not the real engine: registered prefabs, JSON assets, text files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text)
		{
			content = text;
		}

		public string text
		{
			get { return content; }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static T Load<T>(string path) where T : Object
		{
			return Load(typeof(T), path) as T;
		}

		internal static Object Load(Type type, string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			if (EngineLoop.Prefabs.TryGetValue(name, out GameObject prefab) && prefab != null)
				return type.IsInstanceOfType(prefab) ? prefab : prefab.GetComponent(type);
			string key = type.FullName + "/" + name;
			if (cache.TryGetValue(key, out Object found))
				return found;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				string file = Path.Combine(dir, name + ".json");
				if (!File.Exists(file))
					return null;
				var asset = (ScriptableObject)Copier.New(type);
				cache[key] = asset;
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
					Fill(asset, doc.RootElement);
				asset.name = name;
				return asset;
			}
			if (type == typeof(TextAsset))
				foreach (string ext in new[] { ".csv", ".txt" })
				{
					string file = Path.Combine(dir, name + ext);
					if (File.Exists(file))
					{
						var text = new TextAsset(File.ReadAllText(file)) { name = name };
						cache[key] = text;
						return text;
					}
				}
			return null;
		}

		// Loaded assets go with the reset, so the game's cached instances load afresh.
		internal static void Clear()
		{
			foreach (Object asset in cache.Values)
				asset.destroyed = true;
			cache.Clear();
		}

		// Members missing from the JSON keep the field initializers; unknown members are ignored.
		static void Fill(object target, JsonElement e)
		{
			if (e.ValueKind != JsonValueKind.Object)
				return;
			Type type = target.GetType();
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = Field(type, p.Name);
				if (f != null)
				{
					f.SetValue(target, Read(p.Value, f.FieldType, f.GetValue(target)));
					continue;
				}
				PropertyInfo pi = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.CanWrite && pi.GetIndexParameters().Length == 0)
					pi.SetValue(target, Read(p.Value, pi.PropertyType, pi.CanRead ? pi.GetValue(target) : null));
			}
		}

		// Public or [SerializeField] fields of the game's types, private ones in base classes too; any
		// field of a stand-in value type (Vector2, Color, Keyframe...).
		static FieldInfo Field(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (f != null && (Copier.Serialized(f) || t.Assembly == typeof(Object).Assembly))
					return f;
			}
			return null;
		}

		static object Read(JsonElement e, Type t, object existing)
		{
			if (e.ValueKind == JsonValueKind.Null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool))
				return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
			if (t.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive)
				return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			if (typeof(Object).IsAssignableFrom(t))
				return e.ValueKind == JsonValueKind.String ? Load(t, e.GetString()) : null;
			if (t.IsArray)
			{
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray())
					a.SetValue(Read(item, et, null), i++);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = t.GetGenericArguments()[0];
				var l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement item in e.EnumerateArray())
					l.Add(Read(item, et, null));
				return l;
			}
			if (t.IsAbstract || t.IsInterface)
				return existing;
			object o = existing ?? Copier.New(t);
			Fill(o, e);
			return o;
		}
	}
}
