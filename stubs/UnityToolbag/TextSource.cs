// Stand-in for the UnityToolbag library's text source (namespace UnityToolbag.TextSource), not the real library: texts by id from a CSV asset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace UnityToolbag.TextSource
{
	public class TextSource
	{
		static TextSource instance;

		static TextSource()
		{
			EngineLoop.OnReset += () => instance = null;
		}

		public static TextSource Instance
		{
			get { return instance ?? (instance = new TextSource()); }
		}

		public CsvTextSource Source { get; set; }

		public string GetText(string id, string fallback)
		{
			string text = null;
			if (Source != null && id != null)
			{
				Source.Texts.TryGetValue(id, out text);
			}
			return string.IsNullOrEmpty(text) ? fallback : text;
		}

		public static string ParseLocalize(string text)
		{
			return text == null ? null : Regex.Replace(text, @"\{([^{}]*)\}", m => Instance.GetText(m.Groups[1].Value, m.Value));
		}

		public string GetCultureFormattedPrice(decimal price, string isoCurrencyCode)
		{
			foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				try
				{
					if (new RegionInfo(culture.Name).ISOCurrencySymbol == isoCurrencyCode)
					{
						return price.ToString("C", culture);
					}
				}
				catch (ArgumentException)
				{
				}
			}
			return string.Format(CultureInfo.InvariantCulture, "{0:0.00} {1}", price, isoCurrencyCode);
		}
	}

	public class CsvTextSource
	{
		internal readonly Dictionary<string, string> Texts = new Dictionary<string, string>();

		public CsvTextSource(TextAsset asset)
		{
			var row = new List<string>();
			var field = new StringBuilder();
			bool quoted = false;
			string csv = asset.text.Replace("\r\n", "\n") + "\n";
			for (int i = 0; i < csv.Length; i++)
			{
				char c = csv[i];
				if (quoted)
				{
					if (c != '"')
					{
						field.Append(c);
					}
					else if (i + 1 < csv.Length && csv[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						quoted = false;
					}
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == ',' || c == '\n')
				{
					row.Add(field.ToString());
					field.Clear();
					if (c == '\n')
					{
						if (row.Count > 1 && row[0].Length > 0)
						{
							Texts[row[0]] = row[1];
						}
						row.Clear();
					}
				}
				else
				{
					field.Append(c);
				}
			}
		}
	}

	public class TextSourceIdAttribute : Attribute
	{
	}

	public class TextSourceField : MonoBehaviour
	{
		public string textId;

		void Start()
		{
			TextSourceUpdate();
		}

		public void TextSourceUpdate()
		{
			var label = GetComponent<TMP_Text>();
			if (label != null)
			{
				label.text = TextSource.Instance.GetText(textId, label.text);
			}
		}
	}
}
