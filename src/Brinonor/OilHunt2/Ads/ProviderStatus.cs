/*
 * Setup state of an ad provider, read through IAdProvider.Status.
 */
namespace Brinonor.OilHunt2.Ads
{
	public enum ProviderStatus
	{
		NotInitialized,
		Initializing,
		Ready,
		Failed
	}
}
