namespace Brinonor.OilHunt2.Ads
{
	/// <summary>
	/// Saved as an int under "AdTier", so the numbers must stay as they are.
	/// </summary>
	public enum AdTier
	{
		ShowAds = 0,
		ShowContinueAds = 1,
		NoAds = 2
	}
}
