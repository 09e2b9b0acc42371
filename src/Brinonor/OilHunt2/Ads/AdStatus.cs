/*
 * Load state of one ad type, as reported by an IAdProvider.
 */
namespace Brinonor.OilHunt2.Ads
{
	public enum AdStatus
	{
		NotReady,
		Preloading,
		Ready,
		Showing,
		Closed,
		Failed
	}
}
