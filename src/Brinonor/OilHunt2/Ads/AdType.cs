/*
 * Ad slots a provider loads and shows, each tracked separately.
 */
namespace Brinonor.OilHunt2.Ads
{
	public enum AdType
	{
		BootAd,
		Interstitial,
		Continue
	}
}
