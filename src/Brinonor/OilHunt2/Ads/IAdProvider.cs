/*
 * An ad network that initializes, then loads and shows each AdType, reporting progress through
 * UniRx observables.
 */
using UniRx;

namespace Brinonor.OilHunt2.Ads
{
	public interface IAdProvider
	{
		UniRx.IObservable<Unit> Initialize();
		ProviderStatus Status { get; }
		UniRx.IObservable<AdStatus> LoadAd(AdType adType);
		AdStatus AdStatus(AdType adType);
		UniRx.IObservable<AdResult> ShowAd(AdType adType);
	}
}
