// Stand-in for Easy Save 2 (global static class ES2), not the real library: each save file is a JSON object of tag -> value under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class ES2
{
	public static bool initialised;

	static ES2()
	{
		EngineLoop.OnReset += () => initialised = false;
	}

	public static void Init()
	{
		initialised = true;
	}

	public static void Save<T>(T value, string path)
	{
		string tag;
		var file = Split(path, out tag);
		var tags = Read(file);
		// Values are kept as invariant text, so only types that Convert can turn back (numbers,
		// bools, strings) round-trip. Easy Save 2 also stores Unity types and collections.
		tags[tag] = value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		File.WriteAllText(file, JsonSerializer.Serialize(tags));
	}

	public static T Load<T>(string path)
	{
		string tag;
		var value = Read(Split(path, out tag))[tag];
		return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public static bool Exists(string path)
	{
		string tag;
		var file = Split(path, out tag);
		return tag == null ? File.Exists(file) : Read(file).ContainsKey(tag);
	}

	public static void Delete(string path)
	{
		string tag;
		var file = Split(path, out tag);
		if (tag == null)
		{
			File.Delete(file);
			return;
		}
		var tags = Read(file);
		if (tags.Remove(tag))
		{
			File.WriteAllText(file, JsonSerializer.Serialize(tags));
		}
	}

	static string Split(string path, out string tag)
	{
		int query = path.IndexOf('?');
		tag = query < 0 ? null : path.Substring(query + 1);
		if (tag != null && tag.StartsWith("tag="))
		{
			tag = tag.Substring(4);
		}
		return Path.Combine(Application.persistentDataPath, query < 0 ? path : path.Substring(0, query));
	}

	static Dictionary<string, string> Read(string file)
	{
		return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
	}
}
