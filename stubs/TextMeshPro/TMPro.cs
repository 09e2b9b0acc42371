// Stand-in for TextMeshPro (TMPro), not the real library: texts keep their values, nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset
	{
		// A blank font: it has every glyph.
		public bool HasCharacters(string text)
		{
			return true;
		}
	}

	public abstract class TMP_Text : Graphic
	{
		public string text { get; set; } = string.Empty;

		public TMP_FontAsset font { get; set; } = new TMP_FontAsset();

		// Measured with a fixed glyph box (font size 36: 18 wide, 43.2 a line), wrapping at width when it is set.
		public Vector2 GetPreferredValues(string text, float width, float height)
		{
			const float charWidth = 18f;
			const float lineHeight = 43.2f;
			int perLine = width > 0f ? Math.Max(1, (int)(width / charWidth)) : int.MaxValue;
			int lines = 0;
			int longest = 0;
			foreach (string paragraph in (text ?? string.Empty).Split('\n'))
			{
				lines += paragraph.Length == 0 ? 1 : (paragraph.Length - 1) / perLine + 1;
				longest = Math.Max(longest, Math.Min(paragraph.Length, perLine));
			}
			return new Vector2(longest * charWidth, lines * lineHeight);
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TMP_InputField : Selectable
	{
		public string text { get; set; } = string.Empty;
	}
}
