/*
 * Flat save record that PlayerData.Values copies to and from, holding plain values instead of
 * reactive properties.
 */
namespace Brinonor.OilHunt2
{
	public class PlayerValues
	{
		public bool firstBoot;
		public int levels;
		public int quests;
		public int oilFloodCount;
		public int oilFloodIndex;
		public int continueTokens;
		/// <summary>
		/// The ButtonSide name as text; PlayerData parses it back.
		/// </summary>
		public string buttonSide;
		public bool sounds;
		public bool notifications;
		public bool forceTouch;
		public bool hasFirstLoss;
	}
}
