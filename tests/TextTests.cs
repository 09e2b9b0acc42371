/*
 * Loads the Localization CSV into the shared text source, then checks placeholder handling, a
 * multi-line entry and the fallback returned for an unknown key.
 */
using UnityEngine;
using UnityToolbag.TextSource;
using Xunit;

namespace Tests
{
	public class TextTests : GameTest
	{
		[Fact]
		public void TextWithPlaceholdersThroughGetTextAndParseLocalize()
		{
			TextSource.Instance.Source = new CsvTextSource(Resources.Load<TextAsset>("Localization"));

			string text = TextSource.Instance.GetText("NotificationMessage2", "").Replace("{unlock}", "the Lighthouse");

			// Only {unlock} is replaced by hand here; {world} is expected to come through
			// ParseLocalize unchanged.
			Assert.Equal("the Lighthouse in {world} needs you, the Beach too.", TextSource.ParseLocalize(text));
			Assert.Equal(2, TextSource.Instance.GetText("FirstLoss", "").Split('\n').Length);
			Assert.Equal("fallback", TextSource.Instance.GetText("NoSuchText", "fallback"));
		}
	}
}
