/*
 * Outcome of showing an ad, emitted by IAdProvider.ShowAd.
 */
namespace Brinonor.OilHunt2.Ads
{
	public enum AdResult
	{
		Closed,
		Rewarded,
		Failed
	}
}
